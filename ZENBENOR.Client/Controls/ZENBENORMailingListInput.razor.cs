/*
 * Edits a list of addresses bound through MailingList and MailingListChanged. Add and Remove each
 * build a new list and pass it to Change, which stores it locally and raises it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;

namespace ZENBENOR.Client.Controls
{
    public partial class ZENBENORMailingListInput
    {
        [Parameter]
        public List<string> MailingList { get; set; } = new();

        [Parameter]
        public EventCallback<List<string>> MailingListChanged { get; set; }

        private string NewAddress { get; set; }

        /// <summary>
        /// Each change hands the caller a new list; a blank address is not added.
        /// </summary>
        private async Task Add()
        {
            if (string.IsNullOrWhiteSpace(NewAddress)) return;
            // The address is trimmed, and no check for duplicates is made.
            await Change(MailingList.Append(NewAddress.Trim()).ToList());
            NewAddress = null;
        }

        /// <summary>
        /// Every entry equal to the address is dropped, so duplicates go together.
        /// </summary>
        private Task Remove(string address) => Change(MailingList.Where(x => x != address).ToList());

        private Task Change(List<string> list)
        {
            MailingList = list;
            return MailingListChanged.InvokeAsync(list);
        }
    }
}
