/*
 * Base class for periodic background jobs that run on a BackgroundWorker. Init must run before
 * Start, because Init creates the worker, attaches the loop and calls DoInit. Stop requests
 * cancellation and calls DoStop. The loop calls DoWork again at once while it returns true.
 * Otherwise, and after a logged exception, the loop sleeps for Period.
 */
using System;
using System.ComponentModel;
using System.Threading;
using NLog;

namespace VALVOLIX.Common.Threads.Implementations
{
  public abstract class ThreadBase : IThread
  {
    protected abstract void DoInit();

    protected abstract bool DoWork();

    private readonly Logger log = LogManager.GetLogger(typeof (ThreadBase).ToString());

    private BackgroundWorker worker = new BackgroundWorker();

    protected TimeSpan Period = TimeSpan.FromSeconds(10);

    /// <summary>
    /// While this is true, the loop skips DoWork and only sleeps; it does not end.
    /// </summary>
    protected bool NotWork { get; set; }

    public void Init()
    {
      worker = new BackgroundWorker {WorkerSupportsCancellation = true};
      worker.DoWork += WorkerDo;
      DoInit();
      log.Info("{0} initialised.", GetType().Name);
    }

    public void Start()
    {
      worker.RunWorkerAsync();
      log.Info("{0} started.", GetType().Name);
    }

    public void Stop()
    {
      worker.CancelAsync();
      DoStop();
      log.Info("{0} stopped.", GetType().Name);
    }

    protected virtual void DoStop()
    {
    }

    private void WorkerDo(object sender, DoWorkEventArgs doWorkEventArgs)
    {
      while (!worker.CancellationPending)
      {
        if (!NotWork)
        {
          try
          {
            if (DoWork())
            {
              continue;
            }
          }
          catch (Exception e)
          {
            log.Error(e);
          }
        }

        Thread.Sleep(Period);
      }
    }
  }
}
