/*
 * Status strings that FeedbackManager writes into FeedbackData: submitted, empty sender field, or
 * failed request.
 */
namespace Quantum.Seed.Modules.ServerRequest.Feedback {
    public class EFeedbackStatus {
        public const string SUCCEED_FEEDBACK_SUBMITTED = "SUCCEED_FEEDBACK_SUBMITTED";
        public const string ERROR_CONTENT              = "ERROR_CONTENT";
        public const string ERROR_CONNECTION           = "ERROR_CONNECTION";
    }
}
