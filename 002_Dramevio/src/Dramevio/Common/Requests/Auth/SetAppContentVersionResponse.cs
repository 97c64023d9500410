/*
 * Reply of the content-version call: an error code and its description.
 */
using Dramevio.Common.Requests.Core;
namespace Dramevio.Common.Requests.Auth
{
    public class SetAppContentVersionResponse : DataResponse 
    {
        public int errorCode;
        public string errorDescr;
    }
}
