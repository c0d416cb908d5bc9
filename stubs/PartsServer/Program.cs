// Stands in for the parts shop's REST service: the paths under /api/ that client/ApiService.cs calls, data in memory, starting empty.
using PartsServer;

const string PartFree = "В наличии", PartInSale = "В продаже", PartSold = "Продана";
const string SaleOpen = "Открыта", SaleClosed = "Закрыта", SaleCancelled = "Отменена";

var cars = new Dictionary<long, Car>();
var parts = new Dictionary<long, Part>();
var sales = new Dictionary<long, Sales>();
var locations = new List<Locations>();
var images = new Dictionary<string, (byte[] Data, string Type)>();
var db = new object();

var app = WebApplication.CreateBuilder(args).Build();
var api = app.MapGroup("/api");

bool Is(string? value, string? filter) => string.IsNullOrWhiteSpace(filter) || value == filter;
bool Has(string? value, string? query) => value?.Contains(query!, StringComparison.OrdinalIgnoreCase) == true;
string? Str(IFormCollection f, string key, string? old) => f.TryGetValue(key, out var v) ? v.ToString() : old;
int? Int(IFormCollection f, string key, int? old) => f.TryGetValue(key, out var v) && int.TryParse(v, out var n) ? n : old;
Part WithCar(Part p)
{
    var car = p.car_id is long c ? cars.GetValueOrDefault(c) : null;
    p.brand = car?.brand;
    p.model = car?.model;
    return p;
}
async Task<string?> SaveImage(HttpRequest req, IFormCollection f)
{
    if (f.Files["file"] is not IFormFile file) return null;
    using var ms = new MemoryStream();
    await file.CopyToAsync(ms);
    var name = Guid.NewGuid().ToString("N") + Path.GetExtension(file.FileName);
    lock (db) images[name] = (ms.ToArray(), file.ContentType ?? "image/jpeg");
    return $"{req.Scheme}://{req.Host}/api/images/{name}";
}
// A missing record answers a JSON null, which the client reads as "not found".
IResult JsonOrNull(object? o) => o == null ? Results.Text("null", "application/json") : Results.Json(o);
IEnumerable<Part> PartsOf(long saleId) => parts.Values.Where(p => p.sale_id == saleId);
// A sale's total is always the sum of the prices of the parts it holds.
Sales Total(Sales s) { s.price = PartsOf(s.id).Sum(p => p.price ?? 0); return s; }

api.MapGet("/images/{name}", (string name) =>
{
    lock (db) return images.TryGetValue(name, out var i) ? Results.Bytes(i.Data, i.Type) : Results.NotFound();
});

// ---- cars ----
api.MapGet("/cars/search", (string? status, string? transmission, string? fuel, int? yearmin, int? yearmax, string? query) =>
{
    lock (db) return cars.Values.Where(c => Is(c.status, status) && Is(c.transmission, transmission) && Is(c.fuel, fuel)
        && (yearmin == null || c.year >= yearmin) && (yearmax == null || c.year <= yearmax)
        && (string.IsNullOrWhiteSpace(query) || Has(c.vin, query) || Has($"{c.brand} {c.model}", query))).ToList();
});
api.MapGet("/cars/onecar", (long id) => { lock (db) return JsonOrNull(cars.GetValueOrDefault(id)); });

api.MapPost("/upload/uploadcars", async (HttpRequest req) =>
{
    var f = await req.ReadFormAsync();
    var url = await SaveImage(req, f);
    lock (db)
    {
        Car? car;
        if (!f.ContainsKey("id")) cars[(car = new Car { id = cars.Count + 1 }).id] = car;
        else if (!long.TryParse(f["id"], out var id) || !cars.TryGetValue(id, out car)) return Results.NotFound();
        car.vin = Str(f, "vin", car.vin);
        car.brand = Str(f, "brand", car.brand);
        car.model = Str(f, "model", car.model);
        car.generation = Str(f, "generation", car.generation);
        car.transmission = Str(f, "transmission", car.transmission);
        car.color = Str(f, "color", car.color);
        car.year = Int(f, "year", car.year);
        car.engine = Str(f, "engine", car.engine);
        car.fuel = Str(f, "fuel", car.fuel);
        car.odometer = Int(f, "odometer", car.odometer);
        car.price = Int(f, "price", car.price);
        car.status = Str(f, "status", car.status);
        car.imageUrl = url ?? car.imageUrl;
        return Results.Ok(car);
    }
});

// ---- parts ----
api.MapGet("/parts/search", (string? status, long? car_id, string? category, string? condition, string? query) =>
{
    lock (db) return parts.Values.Where(p => Is(p.status, status) && (car_id == null || p.car_id == car_id)
        && Is(p.category, category) && Is(p.condition, condition)
        && (string.IsNullOrWhiteSpace(query) || Has(p.partname, query))).Select(WithCar).ToList();
});
api.MapGet("/parts/onepart", (long id) => { lock (db) return JsonOrNull(parts.TryGetValue(id, out var p) ? WithCar(p) : null); });

// The form's sale_id is not taken: a part joins and leaves a sale only through the sales calls.
api.MapPost("/upload/uploadparts", async (HttpRequest req) =>
{
    var f = await req.ReadFormAsync();
    var url = await SaveImage(req, f);
    lock (db)
    {
        Part? part;
        if (!f.ContainsKey("id")) parts[(part = new Part { id = parts.Count + 1, status = PartFree }).id] = part;
        else if (!long.TryParse(f["id"], out var id) || !parts.TryGetValue(id, out part)) return Results.NotFound();
        part.car_id = long.TryParse(f["car_id"], out var carId) ? carId : part.car_id;
        part.partname = Str(f, "partname", part.partname);
        part.category = Str(f, "category", part.category);
        part.condition = Str(f, "condition", part.condition);
        part.price = Int(f, "price", part.price);
        part.status = Str(f, "status", part.status);
        part.location = Str(f, "location", part.location);
        part.rack = Str(f, "rack", part.rack);
        part.shelf = Int(f, "shelf", part.shelf);
        part.imageUrl = url ?? part.imageUrl;
        return Results.Ok(WithCar(part));
    }
});

// ---- locations: one row per rack ----
api.MapGet("/location/locationread", () => { lock (db) return locations.ToList(); });
api.MapPost("/location/locationcreate", (Locations l) =>
{
    if (string.IsNullOrWhiteSpace(l.location) || string.IsNullOrWhiteSpace(l.racks)) return Results.BadRequest();
    lock (db) locations.Add(l = new Locations { id = locations.Count + 1, location = l.location.Trim(), racks = l.racks.Trim(), shelfs = l.shelfs });
    return Results.Ok(l);
});

// ---- sales ----
api.MapPost("/sales/addsale", (AddSaleRequest r) =>
{
    lock (db)
    {
        if (!parts.TryGetValue(r.partId, out var p) || p.sale_id != null) return Results.BadRequest();
        Sales? s;
        if (r.saleId is not long saleId)
            sales[(s = new Sales { id = sales.Count + 1, date = DateOnly.FromDateTime(DateTime.Now), status = SaleOpen }).id] = s;
        else if (!sales.TryGetValue(saleId, out s) || s.status != SaleOpen) return Results.BadRequest();
        p.sale_id = s.id;
        p.status = PartInSale;
        return Results.Ok(Total(s));
    }
});
api.MapPatch("/sales/editsale", (Sales r) =>
{
    lock (db)
    {
        if (!sales.TryGetValue(r.id, out var s)) return Results.NotFound();
        s.date = r.date ?? s.date;
        s.payment = r.payment ?? s.payment;
        s.payment_status = r.payment_status ?? s.payment_status;
        s.prepay = r.prepay ?? s.prepay;
        s.summprepay = r.summprepay ?? s.summprepay;
        return Results.Ok(s);
    }
});
api.MapPost("/sales/cancelsale", (long id) =>
{
    lock (db)
    {
        if (!sales.TryGetValue(id, out var s) || s.status != SaleOpen) return Results.BadRequest();
        s.status = SaleCancelled;
        foreach (var p in PartsOf(id).ToList()) { p.sale_id = null; p.status = PartFree; }
        return Results.Ok(s);
    }
});
api.MapPost("/sales/closesale", (long id) =>
{
    lock (db)
    {
        if (!sales.TryGetValue(id, out var s) || s.status != SaleOpen) return Results.BadRequest();
        s.status = SaleClosed;
        foreach (var p in PartsOf(id)) p.status = PartSold;
        return Results.Ok(s);
    }
});
api.MapPost("/sales/deletepartsale", (long id, long partid) =>
{
    lock (db)
    {
        if (!sales.TryGetValue(id, out var s) || s.status != SaleOpen || !parts.TryGetValue(partid, out var p) || p.sale_id != id) return Results.BadRequest();
        p.sale_id = null;
        p.status = PartFree;
        return Results.Ok(Total(s));
    }
});
api.MapPost("/sales/editpartsale", (long id, long partid, int diff) =>
{
    lock (db)
    {
        if (!sales.TryGetValue(id, out var s) || s.status != SaleOpen || !parts.TryGetValue(partid, out var p) || p.sale_id != id) return Results.BadRequest();
        p.price = (p.price ?? 0) + diff;
        return Results.Ok(Total(s));
    }
});
api.MapGet("/sales/getallsales", (string? status, DateOnly? begindate, DateOnly? enddate, string? payment, int? beginsum, int? endsum) =>
{
    lock (db) return sales.Values.Select(Total).Where(s => Is(s.status, status) && Is(s.payment, payment)
        && (begindate == null || s.date >= begindate) && (enddate == null || s.date <= enddate)
        && (beginsum == null || s.price >= beginsum) && (endsum == null || s.price <= endsum)).ToList();
});
api.MapGet("/sales/onesale", (long id) =>
{
    lock (db) return JsonOrNull(sales.TryGetValue(id, out var s)
        ? new SalesWithParts(Total(s), PartsOf(id).Select(p => new PartDto(p.id, p.partname, p.price)).ToList()) : null);
});
api.MapGet("/sales/newids", () => { lock (db) return sales.Values.Where(s => s.status == SaleOpen).Select(s => s.id).ToList(); });

app.Run();
