/*
 * Address lookup shapes. The autocomplete and search requests carry free-text SearchTerm values,
 * and a chosen result is fetched by its string ID. Each response property starts as a new object
 * or an empty list, so it is never null on a new response.
 */
namespace ZENBENOR.Shared.API.Geo
{
    public class APIReqBeginAutoComplete
    {
        public string SearchTerm { get; set; }
    }

    public class APIReqGetAddress
    {
        public string ID { get; set; }
    }

    public class APIReqPerformSearch
    {
        public string SearchTerm { get; set; }
    }

    public class APIRespBeginAutoComplete:ResponseBase
    {
        public ModelAddressAutoComplete Data { get; set; } = new ModelAddressAutoComplete();
    }

    public class APIRespGetAddress : ResponseBase
    {
        public ModelAutoCompleteSelection Address { get; set; } = new ModelAutoCompleteSelection();
    }

    public class APIRespPerformSearch:ResponseBase
    {
        public  List<ModelAddressSearch> Data { get; set; } = new List<ModelAddressSearch>();
    }
}
