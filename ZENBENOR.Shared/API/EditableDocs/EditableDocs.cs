/*
 * Shapes for reading an editable document by ID and looking up its stored file. FileID in
 * APIRespGetEditableDocFileID is nullable, so the response can carry no file ID at all, which is
 * distinct from 0.
 */
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Shared.API.EditableDocs
{
    public class APIReqGetDoc
    {
        public int ID { get; set; }
    }

    public class APIReqGetEditableDocFileID
    {
        public int DocID { get; set; }
    }

    public class APIReqSaveEditableDoc
    {
        public int DocID { get; set; }
    }

    public class APIRespGetDoc:ResponseBase
    {
        public EditableDoc Doc { get; set; }
    }

    public class APIRespGetEditableDocFileID : ResponseBase
    {
        public int? FileID { get; set; }
    }
}
