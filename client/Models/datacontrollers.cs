/*
 * Plain data classes describe cars, storage locations, parts and sales, with no behaviour of their
 * own. A part points to its car through car_id and to its sale through sale_id. SalesWithParts
 * pairs one sale with a trimmed list of PartDto entries. Nullable number, date and flag fields let
 * a record exist with those values missing.
 */
using System;
using System.Collections.Generic;

namespace Cars.Models;

public class Car
{
    public long id { get; set; }
    public string vin { get; set; }
    public string brand { get; set; }
    public string model { get; set; }
    public string generation { get; set; }
    public string transmission { get; set; }
    public string color { get; set; }
    public int? year { get; set; }
    public string engine { get; set; }
    public string fuel { get; set; }
    public int? odometer { get; set; }
    public int? price { get; set; }
    public string status { get; set; }
    public string imageUrl { get; set; }

}

public class Locations
{
    public long id { get; set; }
    public string location { get; set; }
    public string racks { get; set; }
    public int? shelfs { get; set; }

}

public class Part
{
    public long id { get; set; }
    /// <summary>
    /// Nullable, so a part can be stored without any car id.
    /// </summary>
    public long? car_id { get; set; }
    public string partname { get; set; }
    public string category { get; set; }
    public string condition { get; set; }
    public int? price { get; set; }
    public string status { get; set; }
    public string location { get; set; }
    public string rack { get; set; }
    public int? shelf { get; set; }
    public string imageUrl { get; set; }
    /// <summary>
    /// Nullable, so a part that has no sale leaves this empty.
    /// </summary>
    public long? sale_id { get; set; }
    public string brand { get; set; }
    public string model { get; set; }
}

public class Sales
{
    public long id { get; set; }
    public int? price { get; set; }
    public DateOnly? date { get; set; }
    public string payment { get; set; }
    public string status { get; set; }
    public string payment_status { get; set; }
    public bool? prepay { get; set; }
    public int? summprepay { get; set; }

}

class SalesIds
{
}
public class SalesWithParts
{
    public Sales sale { get; set; }
    /// <summary>
    /// Each entry keeps only a part's id, name and price rather than the full Part record.
    /// </summary>
    public List<PartDto> parts { get; set; }
}

public class PartDto
{
    public long id { get; set; }
    public string partname { get; set; }
    public int? price { get; set; }
}
