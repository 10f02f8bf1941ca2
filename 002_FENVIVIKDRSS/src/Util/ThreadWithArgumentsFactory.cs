using System.Threading;

namespace FENVIVIK.DRSS.Util
{
    /// <summary>
    /// Factory class for the construction of thread that can be started with an argument.
    /// </summary>
    public class ThreadWithArgumentsFactory
    {
        /// <summary>
        /// Construction is prevented by making the only constructor private.
        /// </summary>
        private ThreadWithArgumentsFactory() { }

        /// <summary>
        /// Constructs a thread for the given delegate, that can be started with the given argument.
        /// </summary>
        /// <param name="twaStart">
        /// the delegate which serves as the entry point for the thread.
        /// </param>
        /// <param name="objArgument">
        /// the argument that will be provided to the thread when it is started.
        /// </param>
        /// <returns>
        /// the thread for the given delegate, that is ready to be started with the given argument.
        /// </returns>
        public static Thread CreateThread(ThreadWithArgumentsStart twaStart, object objArgument)
        {
            // The wrapper holds the delegate and the argument, so the thread can use a
            // parameterless ThreadStart and still pass the argument on.
            RealThreadStart rts = new RealThreadStart(twaStart, objArgument);
            // The thread is created but not started. The caller must call Start on it.
            return new Thread(rts.Start);
        }

        /// <summary>
        /// Non-static inner class with the actual thread start functionality.
        /// </summary>
        private class RealThreadStart
        {
            /// <summary>
            /// The delegate which serves as the entry point for the thread.
            /// </summary>
            private ThreadWithArgumentsStart twaStart;

            /// <summary>
            /// The argument that will be provided to the thread when it is started.
            /// </summary>
            private object objArgument;

            /// <summary>
            /// Initializes the two properties of this thread.
            /// </summary>
            /// <param name="twaStart">
            /// the delegate which serves as the entry point for the thread.
            /// </param>
            /// <param name="objArgument">
            /// the argument that will be provided to the thread when it is started.
            /// </param>
            public RealThreadStart(ThreadWithArgumentsStart twaStart, object objArgument)
            {
                // The argument is captured now and is used as it stands when the thread starts.
                this.twaStart = twaStart;
                this.objArgument = objArgument;
            }

            /// <summary>
            /// Thread start functionality.
            /// </summary>
            public void Start() { twaStart(objArgument); }
        }
    }
}
