namespace FENVIVIK.DRSS.Util
{
    /// <summary>
    /// Delegate that provides for threads to be started with arguments - to be used in conjunction with class ThreadWithArgumentsFactory.
    /// </summary>
    /// <param name="objArgument">
    /// the argument with which the calling thread was started.
    /// </param>
    public delegate void ThreadWithArgumentsStart(object objArgument);
}
