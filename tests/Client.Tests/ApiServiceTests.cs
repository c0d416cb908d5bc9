using System.Text.RegularExpressions;
using Cars.Models;

namespace Client.Tests;

public class ApiServiceTests
{
    static ApiService Api(string url)
    {
        var old = Environment.GetEnvironmentVariable("CARS_API_URL");
        Environment.SetEnvironmentVariable("CARS_API_URL", url);
        try { return new ApiService(); }
        finally { Environment.SetEnvironmentVariable("CARS_API_URL", old); }
    }

    static Dictionary<string, string> Fields(string body) =>
        Regex.Matches(body, @"name=(\w+)[^\r\n]*\r\n(?:[^\r\n]+\r\n)*\r\n(.*?)\r\n--", RegexOptions.Singleline)
            .ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);

    [Fact]
    public async Task Searches_send_only_the_filters_that_are_set()
    {
        using var rec = new Recorder();
        var api = Api(rec.Url);
        await api.GetCarsAsync(status: "sold", fuel: " ", yearMin: 2005, query: "a b");
        await api.GetCarsAsync();
        await api.GetPartsAsync(car_id: 3, category: "", condition: "new");
        await api.GetAllSales("open", new DateOnly(2025, 1, 2), null, "", 10, null);
        Assert.Equal(new[]
        {
            "/api/cars/search?status=sold&yearmin=2005&query=a%20b",
            "/api/cars/search",
            "/api/parts/search?car_id=3&condition=new",
            "/api/sales/getallsales?status=open&begindate=2025-01-02&beginsum=10",
        }, rec.Requests.Select(r => r.Path));
    }

    [Fact]
    public async Task Uploads_leave_out_null_and_blank_fields_and_id_0()
    {
        using var rec = new Recorder();
        var api = Api(rec.Url);
        await api.UploadCarAsync(new Car { vin = "V1", brand = " ", year = 2001 });
        await api.UploadPartAsync(new Part { id = 7, partname = "Door", rack = "", shelf = 2 });
        Assert.Equal("POST /api/upload/uploadcars", rec.Requests[0].Method + " " + rec.Requests[0].Path);
        Assert.Equal(new Dictionary<string, string> { ["vin"] = "V1", ["year"] = "2001" }, Fields(rec.Requests[0].Body));
        Assert.Equal(new Dictionary<string, string> { ["id"] = "7", ["partname"] = "Door", ["shelf"] = "2" }, Fields(rec.Requests[1].Body));
    }

    [Fact]
    public async Task An_unreachable_server_gives_empty_results()
    {
        var api = Api($"http://127.0.0.1:{Server.FreePort()}/api/");
        Assert.Empty(await api.GetCarsAsync(query: "x"));
        Assert.Empty(await api.GetPartsAsync());
        Assert.Empty(await api.GetLocationsAsync());
        Assert.Empty(await api.GetAllSales(null, null, null, null, null, null));
        Assert.Empty(await api.GetIdSales());
        Assert.False(await api.UploadCarAsync(new Car { vin = "V" }));
        Assert.False(await api.AddSale(null, 1));
    }
}
