/*
 * Callback contracts: one signals a finished dex load, the other dispatches an API call by
 * identifier.
 */
namespace Helpshift{ 
public interface  IDexLoaderListener {
  void onDexLoaded();
}

public interface  IWorkerMethodDispacther {
  void resolveAndCallApi(string methodIdentifier, string api, object[] args);
}
}
