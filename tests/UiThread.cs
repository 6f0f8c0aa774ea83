using System;
using System.Collections.Concurrent;
using System.Runtime.ExceptionServices;
using System.Threading;

/// <summary>
/// Runs the tests' windows on one thread, as the program runs them. Mono posts every await of a
/// window to the thread that first made one, so a window on any other thread would never resume.
/// </summary>
internal static class UiThread {
    private static readonly BlockingCollection<Action> Work = new BlockingCollection<Action>();

    static UiThread() {
        var thread = new Thread(() => { foreach (Action action in Work.GetConsumingEnumerable()) action(); }) { IsBackground = true };
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
    }
    public static void Run(Action body) {
        ExceptionDispatchInfo failure = null;
        using (var finished = new ManualResetEventSlim()) {
            Work.Add(delegate {
                try { body(); }
                catch (Exception e) { failure = ExceptionDispatchInfo.Capture(e); }
                finally { finished.Set(); }
            });
            finished.Wait();
        }
        if (failure != null) failure.Throw();
    }
}
