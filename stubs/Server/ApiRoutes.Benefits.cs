// Stand-in for the Bravatec API, benefits: the benefit tiles of the company (a folder's tiles by Parent_Id), the
// discount providers with their vouchers, and a voucher's QR code made for the user who shows it, from the seed's
// benefitTiles / benefitProviders tables.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using QRCoder;

namespace Bravatec.Stubs.Server
{
    public static partial class ApiRoutes
    {
        static readonly (string Verbs, string Path, bool Open, Func<Call, JToken> Answer)[] BenefitsRest =
        {
            // BenefitTileData: the top level (no Parent_Id) or a folder's tiles.
            ("GET", "/v1/misc/LoadTiles", false, c => new JArray(CompanyRows(c, "benefitTiles").Where(t => (t["Parent_Id"]?.ToString() ?? "") == c.Q("Parent_Id"))
                .Select(t => { var o = (JObject)t.DeepClone(); o.Remove("MultiId"); o.Remove("Parent_Id"); return o; }))),
            ("GET", "/v1/benefits", false, c => new JArray(CompanyRows(c, "benefitProviders").Select(p => { var o = (JObject)p.DeepClone(); o.Remove("MultiId"); return o; }))),
            ("POST", "/v1/benefits/qr", false, VoucherQr),
        };

        /// <summary>Code: a voucher code the caller's company offers, with a QR code (base64 PNG) of that code and the caller.</summary>
        static JToken VoucherQr(Call c)
        {
            var code = c.Q("code");
            var voucher = CompanyRows(c, "benefitProviders").SelectMany(p => p["items"]).FirstOrDefault(v => (string)v["codes"]?["value"] == code);
            if (voucher == null)
                return null;
            using var data = new QRCodeGenerator().CreateQrCode($"{code}|{c.MultiUserId}|{c.Store.FullName(c.MultiUserId)}", QRCodeGenerator.ECCLevel.M);
            return new JObject { ["value"] = code, ["qr"] = Convert.ToBase64String(new PngByteQRCode(data).GetGraphic(10)), ["discount"] = voucher["codes"]["discount"] };
        }
    }
}
