/*
 * Downloads a URL under the fixed key app-update into the save path.
 */
namespace Dramevio.Common.DataManagment.Receivers
{
    public class UpdateFileReceiver : ResourceReceiver
    {
        public UpdateFileReceiver(string url, string savePath) : base("app-update", url, ResourceType.Unsupported, savePath) {}
    }
}
