using System;
using System.Linq;
using Microsoft.AspNetCore.Components;

namespace ZENBENOR.Client.Controls
{
    public partial class ZENBENORInitialCircle
    {
        /// <summary>
        /// The name whose initials are shown; the whole name shows on hover.
        /// </summary>
        [Parameter]
        public string FullText { get; set; }

        /// <summary>
        /// The first letter of each word: "Sam Example" gives "SE", "System" gives "S".
        /// </summary>
        private string Initials => string.Concat((FullText ?? "").Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(word => char.ToUpper(word[0])));
    }
}
