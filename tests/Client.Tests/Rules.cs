namespace Client.Tests;

public class Rules : PageTest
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
}
