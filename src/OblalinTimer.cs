/*
 * Wraps a System.Timers.Timer so a single callback runs after a delay, once or repeatedly. Call
 * addListener before Start, since it sets the callback and hooks the Elapsed event. Elapsed is
 * raised on a thread-pool thread, so the callback does not run on the caller's thread.
 */
using System.Timers;
using System;

public class OblalinTimer :  IDisposable
{

    int _delayMS;
    Action _onComplete;
    bool _tickOnce;
    Timer _oblalinTimer;
    bool disposedValue = false;

    public OblalinTimer(int delayInMilliseconds)
    {
      _delayMS  = delayInMilliseconds;
        _oblalinTimer = new Timer(delayInMilliseconds);
    }

    public void addListener(Action onTickComplete, bool tickOnce)
    {

        _onComplete = onTickComplete;
        _tickOnce = tickOnce;

        // Each call adds another handler, so calling this twice runs the latest callback twice per
        // tick.
        _oblalinTimer.Elapsed += OnElapsed;
        // With AutoReset false the timer stops after its first Elapsed event.
        _oblalinTimer.AutoReset = !tickOnce;
    }

    private void OnElapsed(object source, ElapsedEventArgs e)
    {
        _onComplete();
    }

    public void Start()
    {
        _oblalinTimer. Start();
        
    }

   public IDisposable getTimer()
    {
        return _oblalinTimer; 
    }


    public void Stop()
    {
        _oblalinTimer.Stop();
    }

    public void destroy()
    {

         
        if (_oblalinTimer != null)
        {
            _oblalinTimer.Stop();
            _oblalinTimer.Dispose();
        }
    }
    protected virtual void Dispose(bool disposing)
    {
        // This flag makes repeated Dispose calls do nothing after the first.
        if (!disposedValue)
        {
            if (disposing)
            {
               
                Stop();
                _oblalinTimer.Dispose();
            }

            disposedValue = true;
        }
    }



    public void Dispose()
    {
        Dispose(true);
    }
}
