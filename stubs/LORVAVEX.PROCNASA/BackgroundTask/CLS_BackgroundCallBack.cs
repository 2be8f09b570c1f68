// Stand-in for PROCNASA's background task helper: runs a worker thread and raises its progress
// events on the thread that created it (through its SynchronizationContext), or at once without one.
using System;
using System.Data;
using System.Threading;

namespace LORVAVEX.PROCNASA.BackgroundTask
{
    public class CLS_BackgroundResponseInfo
    {
        public string StepCustom { get; set; }
        public string MssgGral { get; set; }
        public string MssgDet { get; set; }
        public DataTable TableValue { get; set; }
    }

    public class CLS_BackgroundResponse : EventArgs
    {
        public CLS_BackgroundResponseInfo Response { get; set; }
    }

    public class CLS_BackgroundCallBack
    {
        private readonly SynchronizationContext context = SynchronizationContext.Current;

        public event EventHandler<CLS_BackgroundResponse> GralCallBack;

        public void RunMethod(Thread thread)
        {
            thread.IsBackground = true;
            thread.Start();
        }

        public void FireEvent(CLS_BackgroundResponseInfo info)
        {
            var args = new CLS_BackgroundResponse { Response = info };
            if (context != null && context != SynchronizationContext.Current)
                context.Send(_ => GralCallBack?.Invoke(this, args), null);
            else
                GralCallBack?.Invoke(this, args);
        }
    }
}
