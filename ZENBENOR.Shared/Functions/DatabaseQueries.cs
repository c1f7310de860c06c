using ZENBENOR.Shared.Models;

using System;
using System.Linq.Expressions;

namespace ZENBENOR.Shared.Functions
{
    public static class DatabaseQueries
    {
        /// <summary>
        /// Query used to fetch data for the consent report
        /// </summary>
        public static Expression<Func<Customer, bool>> _consentReport = x => x.EmailAddress != null &&
                                                                             x.Surname != "ClaimsAppTest";
    }
}
