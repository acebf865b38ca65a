// Stand-in for the orders REST API (https://orders-api.example/api), which can't be had here.
// It keeps in memory the orders of orders.json beside it and serves what Diplom calls:
// GET /api/Orders, PUT /api/Orders/{id} and POST /api/Products, under the models' field names.
using System.Text.Json.Nodes;

var orders = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "orders.json")))!.AsArray();
var products = new List<JsonNode>();
var app = WebApplication.Create(args);

app.MapGet("/api/Orders", () => { lock (orders) return Results.Content(orders.ToJsonString(), "application/json"); });

app.MapPut("/api/Orders/{id:int}", (int id, JsonObject order) =>
{
    lock (orders)
    {
        var i = orders.ToList().FindIndex(o => (int)o!["ID"]! == id);
        if (i < 0) return Results.NotFound();
        orders[i] = order;
        return Results.NoContent();
    }
});

app.MapPost("/api/Products", (JsonObject product) =>
{
    lock (products)
    {
        products.Add(product);
        product["ID"] = products.Count;
        return Results.Created($"/api/Products/{products.Count}", product);
    }
});

app.Run();
