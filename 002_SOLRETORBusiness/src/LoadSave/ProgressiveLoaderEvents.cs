/*
 * Declares the callback signature used when a progressive loading step fails.
 */
namespace SOLRETOR.Business.LoadSave
{
    public class ProgressiveLoaderEvents
    {
        public delegate void LoadingFailed(ProgressiveLoaderLoadingFailedEventArgs eventArgs);
    }
}
