using System.Text.RegularExpressions;
using Cars.Models;
using ClientHost;

namespace Client.Tests;

/// <summary>A fresh app on the host's headless platform, talking to the shared server stand-in.</summary>
[Collection("server")]
public abstract class PageTest
{
    protected readonly Host Host = Host.Start();
    protected readonly ApiService Api = new();
    protected readonly string Tag = "t" + Guid.NewGuid().ToString("N")[..6];

    protected string Do(string line) => Host.Do(line);

    /// <summary>Taps the item of a list whose shown text contains text.</summary>
    protected string TapItem(string list, string text)
    {
        var m = Regex.Match(Host.Show(), $@"^{list}\[(\d+)\]: .*{Regex.Escape(text)}", RegexOptions.Multiline);
        Assert.True(m.Success, $"{text} not in {list}:\n{Host.Show()}");
        return Do($"tap {list} {m.Groups[1].Value}");
    }

    protected int Index(string picker, string item) => Host.Find<Picker>(picker).Items.IndexOf(item);

    protected async Task<Car> NewCar(string brand, string model, int year)
    {
        Assert.True(await Api.UploadCarAsync(new Car { vin = Tag + model, brand = brand, model = model, year = year }));
        return (await Api.GetCarsAsync(query: Tag + model)).Single();
    }

    protected async Task<Part> NewPart(long? carId, string name, int price, string? category = null,
        string? location = null, string? rack = null, int? shelf = null)
    {
        Assert.True(await Api.UploadPartAsync(new Part { car_id = carId, partname = Tag + name, price = price,
            category = category, location = location, rack = rack, shelf = shelf }));
        return (await Api.GetPartsAsync(query: Tag + name)).Single();
    }

    protected async Task<long> NewSale(params Part[] parts)
    {
        Assert.True(await Api.AddSale(null, parts[0].id));
        var id = (await Api.GetPartAsync(parts[0].id))!.sale_id!.Value;
        foreach (var p in parts.Skip(1)) Assert.True(await Api.AddSale(id, p.id));
        return id;
    }
}
