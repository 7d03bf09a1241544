using System;
using System.Linq;
using System.Threading;
using SensorView.SSIWebService;
using System.Timers;
using SensorView.WebService.Json;
using SensorView.WebService;

namespace InstallSupport
{
    /// <summary>
    /// Wraps the shared SSI instance with a sliding timeout that aborts the call when no progress
    /// arrives within the configured window.
    /// </summary>
    class WebServiceCaller
    {
        /// <summary>
        /// Reference to the actual SSI web service.
        /// </summary>
        private SSI _webService;

        /// <summary>
        /// Timeout timer for web service operations.
        /// Gets restarted whenever the extensions report a progress.
        /// Operation gets canceled if this runs out.
        /// Total duration is the complete time of the online versions so a single file download may not be completed during this timeout!
        /// </summary>
        private System.Timers.Timer _ws_timeout;

        public bool ProgressExtensionLoaded { get; private set; }
        public ManualResetEvent RequestCompleted { get; private set; }
        public object RequestResult { get; private set; }
        public Exception RequestError { get; private set; }

        /// <summary>
        /// Amount of bytes processed.  Used for debugging.
        /// </summary>
        private long BytesProcessed
        {
            get;
            set;
        }

        public string Url
        {
            get
            {
                return SSI.Instance.Url;
            }
        }

        public WebServiceCaller()
        {
            // start counter for progress
            BytesProcessed = 0;

			// initialize web service
            _webService = SSI.Instance;
            // The SOAP client's own timeout is disabled; the sliding timer below is the only limit
            // on a call.
            _webService.Timeout = -1;  // no timeout the SAOP web service
            _webService.ProgressEvent += ProgressCallback;
            ProgressExtensionLoaded = false;
            RequestCompleted = new ManualResetEvent(false);

            // initialize variables
            ResetState();

            // initialize web service timeout and on the timeout event abort the current web service call
            _ws_timeout = new System.Timers.Timer(Settings.WebServiceTimeout.TotalMilliseconds);
            // One-shot timer: it fires once per window and is restarted only by progress reports
            // or a new request.
            _ws_timeout.AutoReset = false;
            _ws_timeout.Elapsed += TimeoutCallback;
        }

        /// <summary>
        /// Timeout elapsed warning for logging
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void TimeoutCallback(object sender, ElapsedEventArgs args)
        {
            Log.WriteLog(string.Format("Sliding timer window has expired, timing out request.  Timeout used was {0}ms.  Processed {1} bytes.", _ws_timeout.Interval, BytesProcessed));
            // Aborting causes the pending async call to complete with an error, which sets
            // RequestCompleted through the completed handler.
            _webService.Abort();
        }

        /// <summary>
        /// Resets the sliding timeout timer on progress extensions
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        void ProgressCallback(object sender, SensorView.SoapExtensions.ProgressEventArgs args)
        {
            // system has succesfully loaded the plugin
            ProgressExtensionLoaded = true;

            // restart operation timer
            _ws_timeout.Stop();
            BytesProcessed = args.ProcessedSize;
            _ws_timeout.Start();
        }

        /// <summary>
        /// Must run before each request so a caller waiting on RequestCompleted does not see the
        /// previous result.
        /// </summary>
        private void ResetState()
        {
            RequestError = null;
            RequestCompleted.Reset();
            RequestResult = null;
        }

        public void GetProductRevList3(string channel, string auth_key, string product, string curProductRev, string svRev, bool ssi, string[][] gateways)
        {
            // Check if web service is callable or has aborted, in which case it will not came back for another call
            try
            {
                ResetState();
                _ws_timeout.Start();
                // The completed handler removes itself, so handlers do not pile up on the shared
                // instance.
                _webService.GetProductRevList3Completed+=_webService_GetProductRevList3Completed;
                _webService.GetProductRevList3Async(channel, auth_key, product, curProductRev, svRev, ssi, gateways);
            }
            catch (Exception e)
            {
                // Releases waiters immediately when the request could not even be started.
                RequestError = e;
                _ws_timeout.Stop();
                RequestCompleted.Set();
            }
        }

        void _webService_GetProductRevList3Completed(object sender, GetProductRevList3CompletedEventArgs e)
        {
            _webService.GetProductRevList3Completed -= _webService_GetProductRevList3Completed;
            _ws_timeout.Stop();

            // Result is read only when there is no error, since accessing Result on a failed call
            // throws.
            RequestError = e.Error;

            // Request went well
            if (RequestError == null)
            {
                RequestResult = e.Result;
            }

            // Response received, read non web service exceptions from e.Error or e.Result.
            RequestCompleted.Set();
        }

        /// <summary>
        /// Any exception, including network or proxy failures, reports as unreachable.
        /// </summary>
        public bool PingWebService()
        {
            try
            {
                return _webService.Ping();
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void GetSensorView(string channel, ProductInformation requestingProductInformation, string updateRevision, string auth)
        {
            // Check if web service is callable or has aborted, in which case it will not came back for another call
            try
            {
                // serialize a request
                var requestMessage = UpdateRequestMessage.GetProductRev3Message(new ProductInformation("SensorView"), requestingProductInformation, auth, updateRevision);

                ResetState();
                _ws_timeout.Start();
                _webService.GetProductRev3Completed += _webService_GetProductRev3Completed;
                _webService.GetProductRev3Async(channel, JsonHelper.Serialize(requestMessage));
            }
            catch (Exception e)
            {
                RequestError = e;
                // Releases waiters immediately when the request could not even be started.
                RequestCompleted.Set();
            }
        }

        void _webService_GetProductRev3Completed(object sender, GetProductRev3CompletedEventArgs e)
        {
            _webService.GetProductRev3Completed -= _webService_GetProductRev3Completed;
            _ws_timeout.Stop();

            RequestError = e.Error;

            // Request went well
            if (RequestError == null)
            {
                RequestResult = e.Result;
            }

            // Response received, read non web service exceptions from e.Error or e.Result.
            RequestCompleted.Set();
        }
    }
}
