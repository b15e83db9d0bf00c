/*
 * Exercises Config's save and read round trip through the file at Config.ConfigFile. Clear makes
 * sure the folder exists and removes whatever sits at that path, file or folder, so each test
 * starts with no file. The write-failure test places a folder at that path so that SaveConfig
 * cannot write there.
 */
using System.IO;
using EVSAREL;
using Xunit;

namespace Program.Tests
{
    public class ConfigTests
    {
        static void Clear()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Config.ConfigFile));
            // Both checks are needed because the write-failure test creates a directory at
            // ConfigFile. A non-recursive Directory.Delete removes it only while it is empty.
            if (Directory.Exists(Config.ConfigFile)) Directory.Delete(Config.ConfigFile);
            if (File.Exists(Config.ConfigFile)) File.Delete(Config.ConfigFile);
        }

        [Fact]
        public void SavedConfigReadsBackAndHidesTheSerialNumber()
        {
            Clear();
            Assert.True(Config.SaveConfig(new Config
            {
                DomainName = "www.example.com",
                SerialNumber = "ABCD-EFGH-IJKL-MNOP",
                RemeberSerialNumber = true,
                AutoLogin = true,
                AdminName = "admin",
                AdminPass = "secret",
                CNZZCode = "1234",
                CNZZPassword = "cnzz"
            }));
            // The serial number must not appear as plain text in the saved file, yet ReadConfig
            // must give it back, so it is stored in a form that reading turns back.
            Assert.DoesNotContain("ABCD-EFGH-IJKL-MNOP", File.ReadAllText(Config.ConfigFile));

            Config read = Config.ReadConfig();
            Assert.Equal("www.example.com", read.DomainName);
            Assert.Equal("ABCD-EFGH-IJKL-MNOP", read.SerialNumber);
            Assert.True(read.RemeberSerialNumber);
            Assert.True(read.AutoLogin);
            Assert.Equal("secret", read.AdminPass);
            Assert.Equal("cnzz", read.CNZZPassword);
            Clear();
        }

        [Fact]
        public void ReadConfigWithNoFileIsNull()
        {
            Clear();
            Assert.Null(Config.ReadConfig());
        }

        [Fact]
        public void SaveConfigThatCannotWriteReturnsFalseWithTheReason()
        {
            Clear();
            Directory.CreateDirectory(Config.ConfigFile);
            try
            {
                Assert.False(Config.SaveConfig(new Config { DomainName = "www.example.com" }));
                // The failure is not thrown: SaveConfig returns false and leaves the reason in the
                // static EncryptConfig.ErrorStr.
                Assert.False(string.IsNullOrEmpty(EncryptConfig.ErrorStr));
            }
            finally
            {
                Clear();
            }
        }
    }
}
