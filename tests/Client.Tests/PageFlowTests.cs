using Cars.Models;

namespace Client.Tests;

public class PageFlowTests : PageTest
{
    [Fact]
    public void Main_menu_cards_open_the_four_pages_and_back_returns()
    {
        foreach (var (card, page) in new[] { ("Card1", "Cars.AllCars"), ("Card2", "Cars.Pages.AllParts"),
                     ("Card3", "Cars.Pages.AllSales"), ("Card4", "Cars.Pages.EditLocationPage") })
        {
            Assert.StartsWith($"== {page}\n", Do($"tap {card}"));
            Assert.StartsWith("== Cars.MainPage\n", Do("tap BackButton"));
        }
    }

    [Fact]
    public void Locations_add_racks_to_a_new_and_an_existing_location()
    {
        Do("tap Card4");
        Do("tap AddButton");
        Do($"pick LocationPicker {Index("LocationPicker", "Новая локация")}");
        Do($"type LocEntry {Tag}");
        Do("type RackEntry A1");
        Do("type ShelfEntry 4");
        Assert.Contains("StatusLabel: Сохранено ✅", Do("tap SaveButton"));
        Do("tap CloseButton");
        Do("tap AddButton");
        Do($"pick LocationPicker {Index("LocationPicker", Tag)}");
        Do("type ShelfEntry 2");
        Assert.Contains("StatusLabel: Ошибка ❌", Do("tap SaveButton"));
        Do("type RackEntry A2");
        Assert.Contains("StatusLabel: Сохранено ✅", Do("tap SaveButton"));
        Assert.Contains($"{Tag} | Стеллаж: A1 | Количество полок: 4 | Стеллаж: A2 | Количество полок: 2\n", Do("tap CloseButton"));
    }

    [Fact]
    public void Cars_add_search_filter_and_open()
    {
        Do("tap Card1");
        foreach (var (model, year) in new[] { ("Corolla", "2004"), ("Camry", "20x5") })
        {
            Do("tap AddButton");
            Do("type Brand Toyota");
            Do($"type Model {model}");
            Do($"type VIN {Tag}{model}");
            Do($"type Year {year}");
            Do("pick Fuel 0");
            Assert.Contains("alert: Успех | Машина добавлена", Do("tap SaveButton"));
        }
        var all = Do($"type SearchBar {Tag}");
        Assert.Contains($"Toyota Corolla | Год: 2004 | VIN: {Tag}Corolla", all);
        Assert.Contains($"Toyota Camry | Год:  | VIN: {Tag}Camry", all);
        Assert.DoesNotContain("Camry", Do($"type SearchBar {Tag}Cor"));
        Do("tap FilterButton");
        Do("type YearEntry1 2005");
        var filtered = Do("tap ApplyButton");
        Assert.DoesNotContain(Tag, filtered);
        Do($"type SearchBar {Tag}");
        Do("tap FilterButton");
        Do("tap ResetButton");
        Do("tap ApplyButton");
        Do($"type SearchBar {Tag}Cor");
        Assert.Contains($"VIN: {Tag}Corolla", TapItem("CarsCollection", Tag));
    }

    [Fact]
    public async Task Car_page_shows_edits_and_saves_and_opens_its_parts()
    {
        var car = await NewCar("Lada", "Vesta", 2019);
        var part = await NewPart(car.id, "Door", 1500);
        Do("tap Card1");
        Do($"type SearchBar {car.vin}");
        var shown = TapItem("CarsCollection", car.vin);
        Assert.StartsWith("== Cars.Pages.OneCar\n", shown);
        Assert.Contains("TitleCar: Lada Vesta\n", shown);
        Assert.Contains($"PartsBlock[0]: {part.partname}", shown);
        Do("tap EditButton");
        Do("type Color red");
        Do("pick Status 1");
        var saved = Do("tap EditButton");
        Assert.Contains("alert: Подтверждение | Сохранить изменения? -> Да", saved);
        Assert.Contains("alert: Успех | Изменения сохранены", saved);
        var server = (await Api.GetCarAsync(car.id))!;
        Assert.Equal(("red", "На разборке", 2019), (server.color, server.status, server.year));
        Assert.Contains($"TitlePart: {part.partname}\n", Do("tap PartsBlock 0"));
    }

    [Fact]
    public async Task Add_part_for_a_car_with_location_rack_and_shelf()
    {
        var car = await NewCar("Kia", "Rio", 2012);
        await Api.CreateLocationAsync(Tag, "R1", 3);
        Do("tap Card1");
        Do($"type SearchBar {car.vin}");
        TapItem("CarsCollection", car.vin);
        Assert.Contains($"VinLabel: VIN: {car.vin}", Do("tap AddPartButton"));
        Do($"type PartName {Tag}Hood");
        Do("pick Category 3");
        Do("type Price 2000");
        Do($"pick LocationPicker {Index("LocationPicker", Tag)}");
        Do("pick RackPicker 0");
        Do("pick ShelfPicker 2");
        var back = Do("tap SaveButton");
        Assert.Contains("alert: Успех | Запчасть добавлена", back);
        Assert.Contains($"PartsBlock[0]: {Tag}Hood | В наличии | 2000 ₽", back);
        var part = (await Api.GetPartsAsync(car_id: car.id)).Single();
        Assert.Equal((Tag, "R1", 3, "Кузов"), (part.location, part.rack, part.shelf, part.category));
    }

    [Fact]
    public async Task Parts_list_search_filter_and_open()
    {
        var car = await NewCar("Ford", "Focus", 2010);
        await NewPart(car.id, "Lamp", 300, "Оптика");
        await NewPart(car.id, "Gearbox", 9000, "Трансмиссия");
        Do("tap Card2");
        var found = Do($"type SearchBar {Tag}");
        Assert.Contains($"{Tag}Lamp | Ford Focus | Оптика", found);
        Assert.Contains($"{Tag}Gearbox | Ford Focus | Трансмиссия", found);
        Assert.DoesNotContain("Gearbox", Do($"type SearchBar {Tag}La"));
        Do("tap FilterButton");
        Do("pick CategoryPicker 1");
        var filtered = Do("tap ApplyButton");
        Assert.Contains($"{Tag}Gearbox", filtered);
        Assert.DoesNotContain($"{Tag}Lamp", filtered);
        Assert.Contains($"TitlePart: {Tag}Gearbox\n", TapItem("PartsCollection", Tag + "Gearbox"));
    }

    [Fact]
    public async Task Part_page_shows_its_place_saves_and_joins_a_new_then_an_open_sale()
    {
        await Api.CreateLocationAsync(Tag, "R1", 2);
        await Api.CreateLocationAsync(Tag, "R2", 3);
        var first = await NewPart(null, "Seat", 700, "Салон", Tag, "R2", 3);
        var second = await NewPart(null, "Mirror", 200);
        Do("tap Card2");
        Do($"type SearchBar {Tag}");
        var shown = TapItem("PartsCollection", first.partname);
        Assert.Contains($"LocationPicker: {Tag}", shown);
        Assert.Contains("RackPicker: R2  [R1, R2]", shown);
        Assert.Contains("ShelfPicker: 3  [1, 2, 3]", shown);
        Do("tap EditButton");
        Do("type Price 750");
        Assert.Contains("alert: Успех | Изменения сохранены", Do("tap EditButton"));
        Assert.Equal(750, (await Api.GetPartAsync(first.id))!.price);
        Assert.Contains("SalePicker: Новая продажа", Do("tap SaleButton"));
        Assert.Contains("Status: В продаже", Do("tap OkButton"));
        var saleId = (await Api.GetPartAsync(first.id))!.sale_id!.Value;
        Do("tap BackButton");
        TapItem("PartsCollection", second.partname);
        Do("tap SaleButton");
        Do($"pick SalePicker {Index("SalePicker", $"Продажа №{saleId}")}");
        Assert.Contains("alert: Успех | Продажа создана", Do("tap OkButton"));
        var sale = (await Api.GetOneSale(saleId))!;
        Assert.Equal((950, 2), (sale.sale.price, sale.parts.Count));
    }

    [Fact]
    public async Task Sales_list_filter_and_open()
    {
        var open = await NewSale(await NewPart(null, "Wheel", 100));
        var closed = await NewSale(await NewPart(null, "Tyre", 200));
        await Api.CloseSale(closed);
        var list = Do("tap Card3");
        Assert.Contains($"Продажа №{open} | {DateTime.Now:dd.MM.yyyy} | Открыта |  | 100 ₽", list);
        Assert.Contains($"Продажа №{closed} | {DateTime.Now:dd.MM.yyyy} | Закрыта |  | 200 ₽", list);
        Do("tap FilterButton");
        Do($"pick StatusPicker {Index("StatusPicker", "Закрыта")}");
        var filtered = Do("tap ApplyButton");
        Assert.DoesNotContain($"Продажа №{open} ", filtered);
        Assert.Contains($"TitleSale: Продажа №{closed}\n", TapItem("SalesCollection", $"Продажа №{closed} "));
    }

    [Fact]
    public async Task Sale_page_edits_reprices_removes_a_part_and_closes()
    {
        var kept = await NewPart(null, "Pump", 1000);
        var removed = await NewPart(null, "Belt", 500);
        var id = await NewSale(kept, removed);
        Assert.True(await Api.UploadPartAsync(new Part { id = kept.id, price = 9000 }));
        Do("tap Card3");
        var shown = TapItem("SalesCollection", $"Продажа №{id} ");
        Assert.Contains("PriceLabel: Сумма: 9500 ₽", shown);
        Assert.Contains($"PartsCollection[1]: {removed.partname} | 500 ₽", shown);
        Do($"pick PaymentPicker {Index("PaymentPicker", "Карта")}");
        Assert.Contains("alert: Успех | Изменения сохранены", Do("tap SaveButton"));
        Assert.Equal("Карта", (await Api.GetOneSale(id))!.sale.payment);
        Do("tap PartsCollection 0");
        Do("type NewPrice 800");
        Assert.Contains("PriceLabel: Сумма: 1300 ₽", Do("tap EditPriceButton"));
        Do("tap PartsCollection 1");
        var after = Do("tap RemovePartButton");
        Assert.Contains("PriceLabel: Сумма: 800 ₽", after);
        Assert.DoesNotContain("PartsCollection[1]", after);
        Assert.Contains("StatusLabel: Закрыта", Do("tap CloseSaleButton"));
        Assert.False(await Api.EditPartSale(id, kept.id, 1));
        Assert.False(await Api.DeletePartFromSale(id, kept.id));
        Assert.Equal(800, (await Api.GetOneSale(id))!.sale.price);
        Assert.Equal(("Продана", "В наличии"), ((await Api.GetPartAsync(kept.id))!.status, (await Api.GetPartAsync(removed.id))!.status));
    }

    [Fact]
    public async Task Sale_page_cancel_frees_its_parts()
    {
        var part = await NewPart(null, "Bumper", 400);
        var id = await NewSale(part);
        Do("tap Card3");
        TapItem("SalesCollection", $"Продажа №{id} ");
        Host.Answer = false;
        Assert.Contains("StatusLabel: Открыта", Do("tap CancelSaleButton"));
        Host.Answer = true;
        Assert.Contains("StatusLabel: Отменена", Do("tap CancelSaleButton"));
        var free = (await Api.GetPartAsync(part.id))!;
        Assert.Equal(("В наличии", null), (free.status, free.sale_id));
    }

    [Fact]
    public void Picking_a_photo_ends_in_the_pages_error_alert()
    {
        Do("tap Card1");
        Do("tap AddButton");
        Assert.Contains("alert: Ошибка | ", Do("tap PhotoButton"));
    }
}
