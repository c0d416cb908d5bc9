/*
 * Wraps one HttpClient to call a REST backend for cars, parts, storage locations and sales. Search
 * methods turn optional filters into a query string and read a JSON list back. Upload methods send
 * a multipart form with an optional image plus the record's non-empty fields. Sale methods post or
 * patch and report success as a bool. Each method catches its exceptions and returns an empty
 * list, a new object or false instead, so callers cannot tell a failed call from an empty result;
 * no call order is required.
 */
using System.Net.Http.Json;
using Microsoft.Maui.Storage;
using Cars.Models;

public class ApiService
{
    /// <summary>
    /// Created once per ApiService and shared by every method below. Its base address is fixed when
    /// the constructor runs.
    /// </summary>
    private readonly HttpClient _client;

    /// <summary>
    /// The base address ends in '/', so relative paths like "cars/search" are appended after "api/"
    /// instead of replacing it. The environment variable CARS_API_URL, when set, replaces the written
    /// address and must end in "/api/" too (for example http://127.0.0.1:5080/api/).
    /// </summary>
    public ApiService()
    {
        // The environment variable is read only here, so setting it after an instance exists has
        // no effect on that instance.
        _client = new HttpClient
        {
            BaseAddress = new Uri(Environment.GetEnvironmentVariable("CARS_API_URL") ?? "https://api.autoparts.example/api/")
        };
    }

    // ========== CARS ==========
    public async Task<List<Car>> GetCarsAsync(
        string? status = null,
        string? transmission = null,
        string? fuel = null,
        int? yearMin = null,
        int? yearMax = null,
        string? query = null)
    {
        var endpoint = "cars/search";
        var parameters = new List<string>();

        // Null or whitespace-only filters are left out rather than sent empty. Text values are
        // escaped so spaces, '&' or '=' cannot split the query; for example query "bmw x5" becomes
        // query=bmw%20x5.
        if (!string.IsNullOrWhiteSpace(status))
            parameters.Add($"status={Uri.EscapeDataString(status)}");
        if (!string.IsNullOrWhiteSpace(transmission))
            parameters.Add($"transmission={Uri.EscapeDataString(transmission)}");
        if (!string.IsNullOrWhiteSpace(fuel))
            parameters.Add($"fuel={Uri.EscapeDataString(fuel)}");
        // Integers need no escaping. For example, yearMin 2010 with no other filters gives
        // "cars/search?yearmin=2010".
        if (yearMin.HasValue) parameters.Add($"yearmin={yearMin.Value}");
        if (yearMax.HasValue) parameters.Add($"yearmax={yearMax.Value}");
        if (!string.IsNullOrWhiteSpace(query))
            parameters.Add($"query={Uri.EscapeDataString(query)}");

        // Without filters the bare path is requested with no '?'. Otherwise parameters keep the
        // order they were added in, e.g. status "sold" and fuel "diesel" give
        // cars/search?status=sold&fuel=diesel.
        if (parameters.Count > 0)
            endpoint += "?" + string.Join("&", parameters);

        try
        {
            // A JSON null body becomes an empty list, so this method never returns null.
            return await _client.GetFromJsonAsync<List<Car>>(endpoint) ?? new List<Car>();
        }
        catch (HttpRequestException ex)
        {
            // GetFromJsonAsync throws HttpRequestException for connection failures and for
            // non-success status codes. Both catch branches return the same empty list and differ
            // only in the logged text.
            Console.WriteLine("Ошибка запроса: " + ex.Message);
            return new List<Car>();
        }
        catch (Exception ex)
        {
            // This catches everything else, such as malformed JSON or a timeout's
            // TaskCanceledException.
            Console.WriteLine("Неожиданная ошибка: " + ex.Message);
            return new List<Car>();
        }
    }

    // ========== PARTS ==========
    public async Task<List<Part>> GetPartsAsync(
        string? status = null,
        long? car_id = null,
        string? category = null,
        string? condition = null,
        string? query = null)
    {
        var endpoint = "parts/search";
        var parameters = new List<string>();

        if (!string.IsNullOrWhiteSpace(status))
            parameters.Add($"status={Uri.EscapeDataString(status)}");
        // The car id is sent as a raw number. The text filters below are escaped and skipped when
        // blank, as in GetCarsAsync.
        if (car_id.HasValue)
            parameters.Add($"car_id={car_id.Value}");
        if (!string.IsNullOrWhiteSpace(category))
            parameters.Add($"category={Uri.EscapeDataString(category)}");
        if (!string.IsNullOrWhiteSpace(condition))
            parameters.Add($"condition={Uri.EscapeDataString(condition)}");
        if (!string.IsNullOrWhiteSpace(query))
            parameters.Add($"query={Uri.EscapeDataString(query)}");

        if (parameters.Count > 0)
            endpoint += "?" + string.Join("&", parameters);

        try
        {
            return await _client.GetFromJsonAsync<List<Part>>(endpoint) ?? new List<Part>();
        }
        catch (HttpRequestException ex)
        {
            Console.WriteLine("Ошибка запроса: " + ex.Message);
            return new List<Part>();
        }
        catch (Exception ex)
        {
            Console.WriteLine("Неожиданная ошибка: " + ex.Message);
            return new List<Part>();
        }
    }

    // ========== CREATE ==========
    public async Task<bool> UploadCarAsync(Car car, FileResult? file = null)
    {
        try
        {
            // Disposing the multipart content at the end of the method also disposes the
            // StreamContent added to it, and with it the opened file stream.
            using var content = new MultipartFormDataContent();

            if (file != null)
            {
                var stream = await file.OpenReadAsync();
                var fileContent = new StreamContent(stream);
                // The image part is labelled image/jpeg for whatever file is chosen. The server
                // receives it under the form field "file" with the file's own name.
                fileContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("image/jpeg");
                content.Add(fileContent, "file", file.FileName);
            }

            // An id of 0 is left out of the form, so only a nonzero id is sent.
            if (car.id != 0)
                AddIfNotNull("id", car.id, content);
            // Every remaining field goes through AddIfNotNull, which drops nulls and blank
            // strings.
            AddIfNotNull("vin", car.vin, content);
            AddIfNotNull("brand", car.brand, content);
            AddIfNotNull("model", car.model, content);
            AddIfNotNull("generation", car.generation, content);
            AddIfNotNull("transmission", car.transmission, content);
            AddIfNotNull("color", car.color, content);
            AddIfNotNull("year", car.year, content);
            AddIfNotNull("engine", car.engine, content);
            AddIfNotNull("fuel", car.fuel, content);
            AddIfNotNull("odometer", car.odometer, content);
            AddIfNotNull("price", car.price, content);
            AddIfNotNull("status", car.status, content);

            var response = await _client.PostAsync("upload/uploadcars", content);
            // Only the status code is checked and the response body is ignored. Any exception,
            // including a failure to open the file, returns false without logging.
            return response.IsSuccessStatusCode;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Works like UploadCarAsync with the part's fields, posting to upload/uploadparts.
    /// </summary>
    public async Task<bool> UploadPartAsync(Part part, FileResult? file = null)
    {
        try
        {
            using var content = new MultipartFormDataContent();

            if (file != null)
            {
                var stream = await file.OpenReadAsync();
                var fileContent = new StreamContent(stream);
                fileContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("image/jpeg");
                content.Add(fileContent, "file", file.FileName);
            }

            if (part.id != 0)
                AddIfNotNull("id", part.id, content);
            AddIfNotNull("car_id", part.car_id, content);
            AddIfNotNull("partname", part.partname, content);
            AddIfNotNull("category", part.category, content);
            AddIfNotNull("condition", part.condition, content);
            AddIfNotNull("price", part.price, content);
            AddIfNotNull("status", part.status, content);
            AddIfNotNull("location", part.location, content);
            AddIfNotNull("rack", part.rack, content);
            AddIfNotNull("shelf", part.shelf, content);
            AddIfNotNull("sale_id", part.sale_id, content);

            var response = await _client.PostAsync("upload/uploadparts", content);
            return response.IsSuccessStatusCode;
        }
        catch
        {
            return false;
        }
    }

    // ========== LOCATIONS ==========
    public async Task<List<Locations>> GetLocationsAsync()
    {
        try
        {
            // A JSON null body becomes an empty list. Any exception is logged and also yields an
            // empty list.
            return await _client.GetFromJsonAsync<List<Locations>>("location/locationread") ?? new List<Locations>();
        }
        catch (Exception ex)
        {
            Console.WriteLine("Error fetching locations: " + ex.Message);
            return new List<Locations>();
        }
    }

    /// <summary>
    /// Packs the three arguments into a Locations object and posts it as JSON. A null shelfs value
    /// is serialized as JSON null.
    /// </summary>
    public async Task<bool> CreateLocationAsync(string location, string racks, int? shelfs)
    {
        Locations newlocation = new Locations();
        newlocation.location = location;
        newlocation.racks = racks;
        newlocation.shelfs = shelfs;
        try {
            var response = await _client.PostAsJsonAsync("location/locationcreate", newlocation);
            return response.IsSuccessStatusCode;
        }
        catch (Exception ex)
        {
            Console.WriteLine("Error creating location: " + ex.Message);
            return false;
        }
    }

    // ========== ONE CAR & PART ==========
    public async Task<Car?> GetCarAsync(long id)
    {
        try
        {
            // A JSON null body returns null, but an exception returns a new Car. Callers therefore
            // see null only when the server itself answers null.
            return await _client.GetFromJsonAsync<Car?>($"cars/onecar?id={id}");
        }
        catch (Exception ex)
        {
            Console.WriteLine("Error fetching car: " + ex.Message);
            return new Car();
        }
    }

    public async Task<Part?> GetPartAsync(long id)
    {
        try
        {
            // Same pattern as GetCarAsync: a failure yields an empty Part, not null.
            return await _client.GetFromJsonAsync<Part?>($"parts/onepart?id={id}");
        }
        catch (Exception ex)
        {
            Console.WriteLine("Error fetching part: " + ex.Message);
            return new Part();
        }
    }

    // ========== SALES ==========
    public async Task<bool> AddSale(long? saleId, long partId)
    {
        // PostAsJsonAsync uses web serializer defaults, so these properties go out camel-cased as
        // saleId and partId. A null saleId is sent as JSON null.
        var request = new { SaleId = saleId, PartId = partId };
        try
        {
            var response = await _client.PostAsJsonAsync("sales/addsale", request);
            return response.IsSuccessStatusCode;
        }
        catch (Exception ex)
        {
            Console.WriteLine("Error creating sale: " + ex.Message);
            return false;
        }
    }

    public async Task<bool> UpdateSale(Sales request)
    {
        try
        {
            // Sends the whole Sales object as the JSON body of a PATCH request.
            var response = await _client.PatchAsJsonAsync("sales/editsale", request);
            return response.IsSuccessStatusCode;
        }
        catch (Exception ex)
        {
            Console.WriteLine("Error updating sale: " + ex.Message);
            return false;
        }
    }

    public async Task<bool> CancelSale(long id)
    {
        try
        {
            // Null content means a POST with an empty body; the id travels only in the query
            // string.
            var response = await _client.PostAsync($"sales/cancelsale?id={id}", null);
            return response.IsSuccessStatusCode;
        }
        catch (Exception ex)
        {
            Console.WriteLine("Error cancelling sale: " + ex.Message);
            return false;
        }
    }

    public async Task<bool> CloseSale(long id)
    {
        try
        {
            var response = await _client.PostAsync($"sales/closesale?id={id}", null);
            return response.IsSuccessStatusCode;
        }
        catch (Exception ex)
        {
            Console.WriteLine("Error closing sale: " + ex.Message);
            return false;
        }
    }
    public async Task<bool> DeletePartFromSale(long id, long partId)
    {
        try
        {
            // Both identifiers go in the query string, and the request body is empty.
            var response = await _client.PostAsync($"sales/deletepartsale?id={id}&partid={partId}", null);
            return response.IsSuccessStatusCode;
        }
        catch (Exception ex)
        {
            Console.WriteLine("Error deleting part: " + ex.Message);
            return false;
        }
    }
    public async Task<bool> EditPartSale(long id, long partId, int diff)
    {
        try
        {
            // diff is written as a signed integer, e.g. diff -1 gives ...&partid=7&diff=-1.
            var response = await _client.PostAsync($"sales/editpartsale?id={id}&partid={partId}&diff={diff}", null);
            return response.IsSuccessStatusCode;
        }
        catch (Exception ex)
        {
            Console.WriteLine("Error editing part: " + ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Unlike the car and part searches, status and payment are added unescaped here. They are
    /// skipped only when null or empty, so a whitespace-only value is still sent.
    /// </summary>
    public async Task<List<Sales>> GetAllSales(string? status,DateOnly? begin, DateOnly? end, string? payment, int? min , int? max )
    {
        var parameters = new List<string>();
        if (!string.IsNullOrEmpty(status))
            parameters.Add($"status={status}");
        // Dates are formatted as a four-digit year, two-digit month and two-digit day joined by
        // hyphens.
        if (begin.HasValue)
            parameters.Add($"begindate={begin.Value:yyyy-MM-dd}");
        if (end.HasValue)
            parameters.Add($"enddate={end.Value:yyyy-MM-dd}");
        if (!string.IsNullOrEmpty(payment))
            parameters.Add($"payment={payment}");
        // The amount bounds are sent as beginsum and endsum, e.g. min 100 and max 500 give
        // ...beginsum=100&endsum=500.
        if(min.HasValue)
            parameters.Add($"beginsum={min}");
        if(max.HasValue)
            parameters.Add($"endsum={max}");
        var endpoint = "sales/getallsales";
        if (parameters.Any())
            endpoint += $"?{string.Join("&", parameters)}";
        try {
            return await _client.GetFromJsonAsync<List<Sales>>(endpoint);
        }
        catch (Exception ex)
        {
            Console.WriteLine("Error fetching part: " + ex.Message);
            return new List<Sales>();
        }
    }
    public async Task<SalesWithParts?> GetOneSale(long id)
    {
        try
        {
            // On an exception this returns a new SalesWithParts rather than null, matching
            // GetCarAsync.
            return await _client.GetFromJsonAsync<SalesWithParts?>($"sales/onesale?id={id}");
        }
        catch (Exception ex)
        {
            Console.WriteLine("Error fetching sale: " + ex.Message);
            return new SalesWithParts();
        }
    }
    public async Task<List<long>> GetIdSales()
    {
        try
        {
            // A JSON null body or any exception yields an empty list of ids.
            return await _client.GetFromJsonAsync<List<long>>("sales/newids")?? new List<long>();
        }
        catch (Exception ex)
        {
            Console.WriteLine("Error fetching ids: " + ex.Message);
            return new List<long>();
        }
    }
    // ========== HELPER ==========
    private static void AddIfNotNull(string name, object? value, MultipartFormDataContent content)
    {
        // Only strings are tested for blankness, so numeric zero values such as an odometer of 0
        // are still sent as "0". ToString formats numbers with the current culture.
        if (value != null && !(value is string s && string.IsNullOrWhiteSpace(s)))
            content.Add(new StringContent(value.ToString()!), name);
    }

}
