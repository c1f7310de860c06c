/*
 * Asks for calendar data for one Year and Month; the response's Data list starts as null until it
 * is filled.
 */
namespace ZENBENOR.Shared.API.CalView
{
    public class APIReqGetCalViewData
    {
        public int Year { get; set; }
        public int Month { get; set; }
    }

    public class APIRespGetCalViewData:ResponseBase
    {
        public List<ModelCalanderData> Data { get; set; }
    }
}
