/*
 * Adds nothing to DataResponse, so a lesson-result sync reads no extra fields.
 */
using Dramevio.Common.Requests.Core;

namespace Dramevio.Common.Requests.Remote
{
    public class LessonResultResponse : DataResponse {
    }
}
