// Stands in for the product's database: makes the ORADB schema and, when it is empty, fills it
// from seed.json.
using Newtonsoft.Json;
using ZENBENOR.Server.Controllers;
using ZENBENOR.Shared.Models;
using static ZENBENOR.Shared.Functions.Enums;

namespace ZENBENOR.Server;

public static class Seed
{
    record Group(int Id, string Name, Role[] Roles);

    /// <summary>Rates go by vehicle type: daily rate, holding deposit, full deposit, monthly cost, all with VAT.</summary>
    record Data(Dictionary<string, Dictionary<int, string>> OptionValues, List<Group> AccessGroups, List<Login> Logins, List<EmailAddressBook> EmailAddressBooks, List<Vehicle> Vehicles, Dictionary<int, decimal[]> Rates);

    public static void Fill(ORADB db, string file)
    {
        db.Database.EnsureCreated();
        if (db.OptionValues.Any()) return;
        var s = JsonConvert.DeserializeObject<Data>(System.IO.File.ReadAllText(file));
        var now = DateTime.Now;
        foreach (var (name, values) in s.OptionValues)
            foreach (var (id, text) in values)
                db.OptionValues.Add(new OptionValue { Id = id, OptionName = name, DisplayValue = text, Active = true });
        foreach (var r in Enum.GetValues<Role>())
            db.AccessRoles.Add(new AccessRole { Id = (int)r, RoleName = r.ToString(), Active = true });
        foreach (var g in s.AccessGroups)
            db.AccessGroups.Add(new AccessGroup { Id = g.Id, GroupName = g.Name, Active = true, AccessAssignments = g.Roles.Select(r => new AccessAssignment { RoleId = (int)r }).ToList() });
        var first = s.Logins[0].Id;
        foreach (var l in s.Logins)
        {
            AuthController.SetPwd(l, l.Pwd);
            l.AddedById = first;
            l.AddedStamp = now;
            db.Logins.Add(l);
        }
        db.EmailAddressBooks.AddRange(s.EmailAddressBooks);
        foreach (var v in s.Vehicles)
        {
            var r = s.Rates[v.VehicleTypeId];
            v.Active = true;
            v.AddedById = first;
            v.AddedStamp = now;
            v.VehicleRates.Add(new VehicleRate
            {
                DailyRate = r[0], DailyRateExcVat = Math.Round(r[0] / 1.2m, 2), HoldingDeposit = r[1], FullDeposit = r[2], FullDepositExcVat = r[2],
                MonthlyCost = r[3], MonthlyCostExcVat = Math.Round(r[3] / 1.2m, 2), AddedById = first, AddedStamp = now, InceptionDate = now.Date.AddYears(-1)
            });
            db.Vehicles.Add(v);
        }
        db.SaveChanges();
    }
}
