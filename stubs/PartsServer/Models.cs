// Stands in for the parts shop's REST service: the records it keeps, named as client/Models/datacontrollers.cs reads them.
namespace PartsServer;

public class Car
{
    public long id { get; set; }
    public string? vin { get; set; }
    public string? brand { get; set; }
    public string? model { get; set; }
    public string? generation { get; set; }
    public string? transmission { get; set; }
    public string? color { get; set; }
    public int? year { get; set; }
    public string? engine { get; set; }
    public string? fuel { get; set; }
    public int? odometer { get; set; }
    public int? price { get; set; }
    public string? status { get; set; }
    public string? imageUrl { get; set; }
}

public class Locations
{
    public long id { get; set; }
    public string? location { get; set; }
    public string? racks { get; set; }
    public int? shelfs { get; set; }
}

public class Part
{
    public long id { get; set; }
    public long? car_id { get; set; }
    public string? partname { get; set; }
    public string? category { get; set; }
    public string? condition { get; set; }
    public int? price { get; set; }
    public string? status { get; set; }
    public string? location { get; set; }
    public string? rack { get; set; }
    public int? shelf { get; set; }
    public string? imageUrl { get; set; }
    public long? sale_id { get; set; }
    public string? brand { get; set; }
    public string? model { get; set; }
}

public class Sales
{
    public long id { get; set; }
    public int? price { get; set; }
    public DateOnly? date { get; set; }
    public string? payment { get; set; }
    public string? status { get; set; }
    public string? payment_status { get; set; }
    public bool? prepay { get; set; }
    public int? summprepay { get; set; }
}

public record PartDto(long id, string? partname, int? price);
public record SalesWithParts(Sales sale, List<PartDto> parts);
public record AddSaleRequest(long? saleId, long partId);
