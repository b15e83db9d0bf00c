/*
 * Base class wrapping one BackgroundWorker with progress reporting and cancellation turned on.
 * Callers attach a progress bar, state label and storyboard through the setters, then call Start,
 * which passes Parameter to the worker. Worker events are routed to virtual methods. OnDoWork
 * calls DoWork, which checks for cancellation once and then calls Work. Subclasses override either
 * DoWork or Work and the UI callbacks. The completion callback fills the bar, clears the label and
 * stops the storyboard.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
namespace EVSAREL
{
    public class WorkThread
    {
        protected Button scanButton;
        protected Label stateLabel;
        protected Storyboard storyBoard;
        protected ProgressBar progressBar;
        protected ItemsControl resultList;
        protected BackgroundWorker backgroundworker;
        /// <summary>
        /// Passed to RunWorkerAsync by Start and received as the n argument of DoWork and Work.
        /// </summary>
        protected object Parameter;

        public WorkThread()
        {
            this.backgroundworker = new BackgroundWorker();
            this.InitializeBackgoundWorker();
        }

        public bool IsBusy
        {
            get { return this.backgroundworker.IsBusy; }
        }

        public bool IsCanceling
        {
            get { return this.backgroundworker.CancellationPending; }
        }

        public Storyboard StoryBoard
        {
            get { return this.storyBoard; }
        }

        /// <summary>
        /// Exposes the label as a Control, so callers can read it but not set Label-specific
        /// members without a cast.
        /// </summary>
        public Control StateLabel
        {
            get { return this.stateLabel; }
        }

        public ProgressBar ProgressBar
        {
            get { return this.progressBar; }
        }

        public virtual void SetStoryBoard(Storyboard sb)
        {
            this.storyBoard = sb;
        }

        public virtual void SetStateLabel(Label l)
        {
            this.stateLabel = l;
        }

        public virtual void SetProgressBar(ProgressBar pb)
        {
            this.progressBar = pb;
        }

        public void SetParameter(object o)
        {
            this.Parameter = o;
        }

        private void InitializeBackgoundWorker()
        {
            this.backgroundworker.WorkerReportsProgress = true;
            this.backgroundworker.WorkerSupportsCancellation = true;
            this.backgroundworker.DoWork += new DoWorkEventHandler(OnDoWork);
            this.backgroundworker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OnRunWorkerCompleted);
            this.backgroundworker.ProgressChanged += new ProgressChangedEventHandler(OnProgressChanged);
        }

        /// <summary>
        /// Returns false without doing anything while a run is in progress. The progress bar, if
        /// attached, is reset to 0 first.
        /// </summary>
        public virtual bool Start()
        {
            if (this.backgroundworker != null && !this.backgroundworker.IsBusy)
            {
                if (this.progressBar != null)
                {
                    this.progressBar.Value = 0;
                }
                this.backgroundworker.RunWorkerAsync(this.Parameter);
                return true;
            }
            return false;
        }

        /// <summary>
        /// CancelAsync only sets CancellationPending. Work stops only where DoWork or Work checks
        /// that flag.
        /// </summary>
        public virtual bool Stop()
        {
            if (!this.backgroundworker.CancellationPending)
            {
                this.backgroundworker.CancelAsync();
                return true;
            }
            return false;
        }

        protected virtual void OnDoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            // Whatever DoWork returns becomes RunWorkerCompletedEventArgs.Result.
            e.Result = this.DoWork(e.Argument, worker, e);
        }

        protected virtual void OnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (this.progressBar != null)
            {
                // Completion fills the bar whatever the last reported progress was, including
                // after a cancel.
                this.progressBar.Value = this.progressBar.Maximum;
            }
            if (this.stateLabel != null)
            {
                this.stateLabel.Content = "";
            }
            if (this.storyBoard != null)
            {
                this.storyBoard.Stop();
            }
        }

        protected virtual void OnProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (this.progressBar != null)
            {
                // Shows one step ahead of the report, capped at Maximum. For example, with Maximum
                // 6, a report of 2 gives 3, and a report of 7 gives 6.
                this.progressBar.Value = Math.Min(e.ProgressPercentage + 1, this.progressBar.Maximum);
            }
        }

        protected virtual object DoWork(object n, BackgroundWorker worker, DoWorkEventArgs e)
        {
            object result = null;
            this.backgroundworker = worker;
            // Cancellation is checked only once before Work starts. Setting e.Cancel marks the run
            // as cancelled in the completion event.
            if (worker.CancellationPending)
            {
                e.Cancel = true;
            }
            else
            {
               result= this.Work(n, worker, e);
            }

            return result;
        }

        /// <summary>
        /// Default work does nothing and returns null.
        /// </summary>
        protected virtual object Work(object n, BackgroundWorker worker, DoWorkEventArgs e)
        {
            return null;
        }
    }
}
