// Stands in for the online document editor in which staff edit a booking's editable documents:
// it shows the html file made for an EditableDoc row as an editable page and writes each change
// back to that file, one write after another in the order typed, which api/editabledoc/SaveEditableDoc then stores.
using Microsoft.AspNetCore.Mvc;
using ZENBENOR.Shared.Models;

namespace ZENBENOR.Server;

[Route("standins/doceditor")]
public class DocEditorStandIn(ORADB db) : ControllerBase
{
    string PathOf(int id) => db.EditableDocs.Where(x => x.Id == id).Select(x => x.LocalPath).FirstOrDefault();

    [HttpGet("{id:int}")]
    public IActionResult Edit(int id) => PathOf(id) is string path
        ? Content("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><script>let put = () => fetch(location.href, { method: 'PUT', body: document.body.innerHTML }), last = Promise.resolve(); addEventListener('input', () => last = last.then(put, put));</script></head>"
            + $"<body contenteditable=\"true\">{System.IO.File.ReadAllText(path)}</body></html>", "text/html")
        : NotFound();

    [HttpPut("{id:int}")]
    public async Task<IActionResult> Save(int id)
    {
        if (PathOf(id) is not string path) return NotFound();
        using var body = new StreamReader(Request.Body);
        await System.IO.File.WriteAllTextAsync(path, await body.ReadToEndAsync());
        return Ok();
    }
}
