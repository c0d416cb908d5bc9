using ClientHost;

namespace Client.Tests;

public class PageRuleTests : PageTest
{
    [Fact]
    public async Task A_new_location_clears_rack_and_shelf_and_a_rack_offers_its_shelves()
    {
        await Api.CreateLocationAsync(Tag + "A", "R1", 2);
        await Api.CreateLocationAsync(Tag + "B", "S1", 4);
        await Api.CreateLocationAsync(Tag + "B", "S2", 1);
        var part = await NewPart(null, "Axle", 100, null, Tag + "A", "R1", 2);
        Do("tap Card2");
        Do($"type SearchBar {part.partname}");
        TapItem("PartsCollection", part.partname);
        Do("tap EditButton");
        var moved = Do($"pick LocationPicker {Index("LocationPicker", Tag + "B")}");
        Assert.Contains("RackPicker: (none)  [S1, S2]", moved);
        Assert.Contains("ShelfPicker: (none)  []", moved);
        Assert.Contains("ShelfPicker: (none)  [1, 2, 3, 4]", Do("pick RackPicker 0"));
    }

    [Fact]
    public async Task Filter_cancel_keeps_the_filters_and_reset_only_clears_the_fields()
    {
        await NewPart(null, "Cable", 10, "Электрика");
        await NewPart(null, "Spring", 20, "Подвеска");
        Do("tap Card2");
        Do("tap FilterButton");
        Do("pick CategoryPicker 4");
        Assert.DoesNotContain($"{Tag}Spring", Do("tap ApplyButton"));
        Assert.Contains("CategoryPicker: Электрика", Do("tap FilterButton"));
        var reset = Do("tap ResetButton");
        Assert.StartsWith("== Cars.Popups.FilterParts (popup)\n", reset);
        Assert.Contains("CategoryPicker: (none)", reset);
        var cancelled = Do("tap CancelButton");
        Assert.Contains($"{Tag}Cable", cancelled);
        Assert.DoesNotContain($"{Tag}Spring", cancelled);
    }

    [Fact]
    public async Task Sales_dates_filter_only_once_picked_and_reset_drops_them()
    {
        using (var rec = new Recorder())
        {
            Do("tap Card3");
            Do("tap FilterButton");
            Do("tap ApplyButton");
            Assert.DoesNotContain("date=", rec.Requests.Last().Path);
            Do("tap BackButton");
        }
        var id = await NewSale(await NewPart(null, "Hub", 50));
        var item = $"Продажа №{id} ";
        Do("tap Card3");
        Do("tap FilterButton");
        Assert.Contains(item, Do("tap ApplyButton"));
        Do("tap FilterButton");
        Do($"date StartDate {DateTime.Today.AddDays(1):yyyy-MM-dd}");
        Do($"date StopDate {DateTime.Today.AddDays(9):yyyy-MM-dd}");
        Assert.DoesNotContain(item, Do("tap ApplyButton"));
        Do("tap FilterButton");
        Do("tap ResetButton");
        Assert.Contains(item, Do("tap ApplyButton"));
    }

    [Fact]
    public void A_slower_earlier_search_does_not_replace_the_newer_results()
    {
        using var rec = new Recorder(async path =>
        {
            if (path.EndsWith("=old")) await Task.Delay(1000);
            var q = path[(path.LastIndexOf('=') + 1)..];
            return $$"""[{"vin":"{{q}}","partname":"{{q}}"}]""";
        });
        foreach (var (card, list) in new[] { ("Card1", "CarsCollection"), ("Card2", "PartsCollection") })
        {
            Do($"tap {card}");
            var bar = Host.Find<SearchBar>("SearchBar");
            UiLoop.Instance.Run(() =>
            {
                bar.Text = "old";
                Task.Delay(500).ContinueWith(_ => UiLoop.Instance.Post(_ => bar.Text = "new", null));
            }, () => 0);
            var shown = Host.Show();
            Assert.Matches($@"{list}\[0\]: .*new", shown);
            Assert.DoesNotContain("old", shown);
            Do("tap BackButton");
        }
    }

    [Fact]
    public void The_part_page_reappearing_with_its_locations_gone_shows_none()
    {
        var locations = """[{"location":"L","racks":"R","shelfs":2}]""";
        using var rec = new Recorder(path => Task.FromResult(
            path.StartsWith("/api/location/") ? locations :
            path.StartsWith("/api/parts/onepart") ? """{"id":1,"partname":"P","location":"L","rack":"R","shelf":1}""" :
            path.StartsWith("/api/parts/") ? """[{"id":1,"partname":"P"}]""" : "[]"));
        Do("tap Card2");
        Assert.Contains("LocationPicker: L  [L]", Do("tap PartsCollection 0"));
        locations = "[]";
        Do("tap SaleButton");
        var back = Do("back");
        Assert.DoesNotContain("error:", back);
        Assert.Contains("LocationPicker: (none)  []", back);
    }
}
