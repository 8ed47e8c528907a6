/*
 * Selector that takes the feedback URL, possibly null, from the endpoint set.
 */
using Eltador.Endpoints;

namespace Eltador.Feedback;

public static class FeedbackWebServiceOptions
{
    public static readonly Func<IWebServiceEndpoints, Uri?> UseFeedbackEndpoint = endpoints => endpoints.Feedback;
}
