using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage;

namespace eBay.Common.Shared.Logging
{
    /// <summary>
    /// Queues messages in memory, and a background loop appends them to a file in the app's
    /// temporary folder.
    /// </summary>
    public class FileLogger : BaseDstLogger
    {
        private string _logFile;

        private List<string> _messageList;
        private SemaphoreSlim _listLock;
        private ManualResetEventSlim _listHasDataEvent;
        private ManualResetEventSlim _terminateEvent;
        private bool _terminate;

        public FileLogger()
            : base(LoggingDestination.FileLogger, "file")
        {
            this.Init();
        }

        protected void Init()
        {
            // The file name is stamped with the local creation time to the millisecond, for
            // example "log_2020-01-31T13-05-09-123Z.txt". The "Z" is literal text, even though the
            // time is local.
            _logFile = string.Format("log_{0}.txt", DateTime.Now.ToString("yyyy-MM-ddTHH-mm-ss-fffZ"));
            _listLock = new SemaphoreSlim(1, 1);
            _listHasDataEvent = new ManualResetEventSlim(false);
            _terminateEvent = new ManualResetEventSlim(false);
            _messageList = new List<string>();
            _terminate = false;
        }

        protected override void WriteLine(string message)
        {
            // The semaphore guards the list against the writing loop. The data event is set after
            // release so the loop wakes to a non-empty list.
            _listLock.Wait();
            _messageList.Add(message);
            _listLock.Release();
            _listHasDataEvent.Set();
        }

        protected override void OnStart()
        {
            //start thread
            Task.Run(()=>
            {
                try
                {
                    WritingLoop();
                }
                catch
                { }
            });
        }

        protected override void OnSuspend()
        {
            // The flag must be set before the event so the woken loop sees it and exits.
            _terminate = true;
            _terminateEvent.Set();
        }

        protected override void OnResume()
        {
            _terminate = false;
            // The terminate event is reset here, so the resumed loop waits for the next suspend.
            _terminateEvent.Reset();
            Task.Run(() =>
            {
                try
                {
                    WritingLoop();
                }
                catch
                { }
            });
        }

        protected async Task WritingLoop()
        {
            while (true)
            {
                try
                {
                    // Wakes on either new data or suspension. The suspend flag is checked first so
                    // pending messages are not flushed after a suspend.
                    WaitHandle.WaitAny(new[] { _listHasDataEvent.WaitHandle, _terminateEvent.WaitHandle });

                    if (_terminate)
                    {
                        break;
                    }

                    _listHasDataEvent.Wait();

                    //acquire the lock
                    //because we're going to be changing
                    //the list the other thread is acquiring
                    _listLock.Wait();
                    // Every queued message is written while the lock is held, so WriteLine callers
                    // block until the whole batch is on disk. A failed write drops the batch and
                    // still releases the lock.
                    try
                    {
                        foreach (string message in _messageList)
                        {
                            await WriteMessageToLog(message);
                        }
                    }
                    finally
                    {
                        _messageList.Clear();
                        _listHasDataEvent.Reset();
                        _listLock.Release();
                    }

                    if (_terminate)
                    {
                        break;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public async Task WriteMessageToLog(string inMessage)
        {
            // Opens the same file or creates it on each message, so one file holds the whole
            // session until Init runs again.
            StorageFile file = await ApplicationData.Current.TemporaryFolder.CreateFileAsync(_logFile, CreationCollisionOption.OpenIfExists);

            await Windows.Storage.FileIO.AppendTextAsync(file, string.Format("{0}{1}", inMessage, System.Environment.NewLine));
        }

        public string FileName
        {
            get 
            {
                var localFolderPath = ApplicationData.Current.TemporaryFolder.Path;
                // Combined, so the result is the same whether or not the folder path ends with a
                // separator.
                localFolderPath = System.IO.Path.Combine(localFolderPath, _logFile);
                return localFolderPath;
            }
            
        }
    }
}
