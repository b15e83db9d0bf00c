/*
 * Wraps a single SOAP operation, ProcessRequest, which takes a request type, a byte payload and a
 * key and returns bytes; byte arrays travel as base64 in the XML. The object assigned to
 * CredentialSoapHeaderValue before a call is sent with it as a header.
 */
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml.Serialization;

namespace WebServiceLib.CMSCloud
{
    /// <summary>
    /// 云服务（CMSService.asmx）的SOAP客户端代理
    /// </summary>
    [WebServiceBinding(Name = "CMSServiceSoap", Namespace = "http://tempuri.org/")]
    public class CMSService : SoapHttpClientProtocol
    {
        /// <summary>
        /// 随请求发送的验证头
        /// </summary>
        public CredentialSoapHeader CredentialSoapHeaderValue;

        public CMSService()
        {
            // The address is read from ProductConfig once, at construction, and uses plain HTTP; a
            // later change to ServerDomain does not affect an existing proxy.
            this.Url = "http://" + Common.ProductConfig.ProductInfo.ServerDomain + "/CMSService.asmx";
        }

        /// <summary>
        /// 处理请求
        /// </summary>
        /// <param name="RequestType"></param>
        /// <param name="InputData"></param>
        /// <param name="Key"></param>
        /// <returns></returns>
        [SoapHeader("CredentialSoapHeaderValue")]
        [SoapDocumentMethod("http://tempuri.org/ProcessRequest", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement(DataType = "base64Binary")]
        public byte[] ProcessRequest(int RequestType, [XmlElement(DataType = "base64Binary")] byte[] InputData, string Key)
        {
            // Invoke serializes the arguments in this order and returns the response parts;
            // element 0 is the return value.
            object[] results = this.Invoke("ProcessRequest", new object[] { RequestType, InputData, Key });
            return (byte[])results[0];
        }
    }

    /// <summary>
    /// 验证头
    /// </summary>
    [XmlType(Namespace = "http://tempuri.org/")]
    [XmlRoot(Namespace = "http://tempuri.org/", IsNullable = false)]
    public class CredentialSoapHeader : SoapHeader
    {
        /// <summary>
        /// 验证密钥
        /// </summary>
        public string ValidateKey;
    }
}
