/*
 * Keeps a single shared error handler that callers register via SetErrorHandler and read back via
 * HandlerInstance.
 */
namespace Peltezo.Naturdata.Infrastructure {
    public static class ErrorHandlerFactory
    {
        private static IErrorHandler _errorHandler;

        public static void SetErrorHandler(IErrorHandler errorHandler)
        {
            _errorHandler = errorHandler;
        }

        public static IErrorHandler HandlerInstance
        {
            get
            {
                // Null until SetErrorHandler is first called.
                return _errorHandler;
            }
        }
    }
}
