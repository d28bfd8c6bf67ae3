namespace Helpshift {
    /* Interface for all the workable game method replacer implementations. */
    public interface IWorkerMethodDispatcher {
        /* WorkerMethodDispatcherImplementation implements this method. This is the
         * executor for all the game method implementations supported by Helpshift.
         */
        void resolveAndCallApi(string methodIdentifier, string api, object[] args);
    }
}
