// Stand-in for the lottery sales server, which can't be had here. It answers the routes that
// RootObjectDAO calls from memory: one seller, two products, the 38 animals, a few draws, two
// notifications and the tickets it sells. Everything is lost when it stops.
// Start: dotnet LotteryServer.dll --urls http://127.0.0.1:PORT
using System.Diagnostics;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;

var builder = WebApplication.CreateBuilder(args);
builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
var app = builder.Build();

const string Usuario = "taquilla1", Clave = "1234", Nombre = "Taquilla 1", Formato = "yyyy-MM-dd HH:mm:ss";
const decimal CupoMin = 1, CupoMax = 500, PagoPorUnidad = 30, Comision = 0.10m;
var moneda = new { id = 1, name = "Bolívares", siglas = "Bs", quota_min = CupoMin, quota_max = CupoMax };
var productos = new[] { new Producto(1, "ANIMALITOS"), new Producto(2, "TRIPLES") };
var numerosAnimales = new[] { "0", "00" }.Concat(Enumerable.Range(1, 36).Select(n => n.ToString())).ToArray();
var nombresAnimales = new[] { "Delfín", "Ballena", "Carnero", "Toro", "Ciempiés", "Alacrán", "León", "Rana",
    "Perico", "Ratón", "Águila", "Tigre", "Gato", "Caballo", "Mono", "Paloma", "Zorro", "Oso", "Pavo", "Burro",
    "Chivo", "Cochino", "Gallo", "Camello", "Cebra", "Iguana", "Gallina", "Vaca", "Perro", "Zamuro", "Elefante",
    "Caimán", "Lapa", "Ardilla", "Pescado", "Venado", "Jirafa", "Culebra" };
var sorteos = new[]
{
    new Sorteo(1, 1, "Granja Central", "09:00 AM", "ANIMALES", 1, "5"),
    new Sorteo(2, 1, "Granja Central", "10:00 AM", "ANIMALES", 1, null),
    new Sorteo(3, 2, "Triple Central", "01:00 PM", "TRIPLES", 2, "123"),
    new Sorteo(4, 2, "Triple Central", "04:00 PM", "TERMINALES", 2, null),
};
var notificaciones = new List<Notificacion>
{
    new() { id = 1, inbox_id = 1, title = "Bienvenido", body = "Su taquilla está activa." },
    new() { id = 2, inbox_id = 1, title = "Horario", body = "Los sorteos cierran cinco minutos antes." },
};
var tokens = new HashSet<string>();
var tickets = new List<TicketRec>();
var estado = new object();
int ultimaJugada = 0;

IResult Mensaje(string message, int statusCode = 200) => Results.Json(new { message }, statusCode: statusCode);
Sorteo? SorteoDe(int id) => sorteos.FirstOrDefault(s => s.id == id);
TicketRec? Buscar(int id) => tickets.FirstOrDefault(t => t.id == id);
IResult ConTicket(int id, Func<TicketRec, object> respuesta)
{
    lock (estado)
        return Buscar(id) is { } t ? Results.Json(respuesta(t)) : Mensaje($"El ticket {id} no existe", 404);
}
decimal Premio(Jugada j) => SorteoDe(j.sorteo_id)?.result == j.number ? PagoPorUnidad * j.amount : 0;
IEnumerable<TicketRec> Vigentes() => tickets.Where(t => t.status != "ANULADO");
IEnumerable<Jugada> Pagadas() => tickets.Where(t => t.status == "PAGADO").SelectMany(t => t.jugadas);
object Lista(string? since, string? until)
{
    DateTime? desde = Fecha(since), hasta = Fecha(until);
    lock (estado)
        return new { tickets = tickets.Where(t => (desde == null || t.fecha.Date >= desde) && (hasta == null || t.fecha.Date <= hasta)).ToList(), since, until };
}
static DateTime? Fecha(string? s) =>
    DateTime.TryParseExact(s, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d) ? d : null;
static string? Campo(JsonElement e, string nombre) =>
    e.TryGetProperty(nombre, out var v) ? (v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText()) : null;

bool Valida(Jugada j)
{
    var s = SorteoDe(j.sorteo_id);
    if (s == null || j.number == null || j.amount < CupoMin || j.amount > CupoMax) return false;
    return s.type switch
    {
        "ANIMALES" => numerosAnimales.Contains(j.number),
        "TRIPLES" => j.number.Length == 3 && j.number.All(char.IsAsciiDigit),
        _ => j.number.Length == 2 && j.number.All(char.IsAsciiDigit),
    };
}
Jugada Completar(Jugada j)
{
    var s = SorteoDe(j.sorteo_id)!;
    j.type = s.type;
    j.name = s.type == "ANIMALES" ? nombresAnimales[Array.IndexOf(numerosAnimales, j.number)] : j.number;
    j.lotery = s.lotery;
    j.lotery_hour = s.hour;
    j.sorteo = s.name;
    return j;
}
TicketRec Vender(List<Jugada> jugadas)
{
    lock (estado)
    {
        foreach (var j in jugadas) { Completar(j); j.id = ++ultimaJugada; }
        var t = new TicketRec
        {
            id = tickets.Count + 1,
            serial = Random.Shared.Next(10000000, 100000000).ToString(),
            fecha = DateTime.Now,
            amount = jugadas.Sum(j => j.amount),
            status = "ACTIVO",
            jugadas = jugadas,
        };
        tickets.Add(t);
        return t;
    }
}
Totales Cuadre(IEnumerable<Jugada> vendidas, IEnumerable<Jugada> pagadas)
{
    var ventas = vendidas.Sum(j => j.amount);
    return new Totales(ventas, pagadas.Sum(Premio), ventas * Comision);
}

app.MapPost("/login", async (HttpRequest req) =>
{
    var form = await req.ReadFormAsync();
    if (form["username"] != Usuario || form["password"] != Clave)
        return Mensaje("Usuario o clave incorrectos", 401);
    var token = Guid.NewGuid().ToString("N");
    lock (estado) tokens.Add(token);
    return Results.Json(new
    {
        username = Usuario, name = Nombre, message = "Bienvenido", enable = true,
        token = new { type = "Bearer", expire = DateTime.Now.AddHours(8).ToString(Formato), token },
        version = new { desktop = new { version = "1.0.0" } },
        available_currencies = new[] { moneda },
        serverTime = DateTime.Now.ToString(Formato),
    });
});
app.MapGet("/user", (string? username) => username == Usuario
    ? Results.Json(new { username, name = Nombre, enable = true, moneda })
    : Mensaje("Usuario no encontrado", 404));
app.MapGet("/animalitos", () => Results.Json(new
{
    animalitos = numerosAnimales.Select((n, i) => new { number = n, type = "ANIMALES", name = nombresAnimales[i] }),
}));
app.MapPost("/tickets/sem", async (HttpRequest req) =>
{
    var form = await req.ReadFormAsync();
    var leida = int.TryParse(form["sorteo_id"], out var sorteo) & decimal.TryParse(form["amount"], CultureInfo.InvariantCulture, out var monto);
    var j = new Jugada { sorteo_id = sorteo, number = form["number"], amount = monto };
    if (!leida || !Valida(j)) return Mensaje("Jugada inválida", 400);
    return Results.Json(new { error = "0", serial = Vender(new List<Jugada> { j }).serial });
});
app.MapPost("/tickets/buscar", async (HttpRequest req) =>
{
    var form = await req.ReadFormAsync();
    return Results.Json(Lista(form["since"], form["until"]));
});
app.MapGet("/tickets/ultimo", () => { lock (estado) return Results.Json(new { number = tickets.Count }); });
app.MapPost("/tickets/pagar", async (HttpRequest req) =>
{
    string? id, serial;
    if (req.HasFormContentType)
    {
        var form = await req.ReadFormAsync();
        (id, serial) = (form["id"], form["serial"]);
    }
    else
    {
        var body = await req.ReadFromJsonAsync<JsonElement>();
        (id, serial) = (Campo(body, "id"), Campo(body, "serial"));
    }
    lock (estado)
    {
        var t = int.TryParse(id, out var n) ? Buscar(n) : null;
        if (t == null) return Mensaje($"El ticket {id} no existe");
        if (t.serial != serial) return Mensaje($"El serial no corresponde al ticket {id}");
        if (t.status != "ACTIVO") return Mensaje($"El ticket {id} no se puede pagar: está {t.status}");
        var premio = t.jugadas.Sum(Premio);
        if (premio == 0) return Mensaje($"El ticket {id} no tiene jugadas ganadoras");
        t.status = "PAGADO";
        return Mensaje($"Ticket {id} pagado: premio {premio.ToString("0.00", CultureInfo.InvariantCulture)}");
    }
});

// Routes that want "Authorization: Bearer <token>", the scheme in any case.
var auth = app.MapGroup("").AddEndpointFilter(async (ctx, next) =>
{
    var h = ctx.HttpContext.Request.Headers.Authorization.ToString();
    bool ok;
    lock (estado) ok = h.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) && tokens.Contains(h[7..].Trim());
    return ok ? await next(ctx) : Mensaje("No autorizado", 401);
});
auth.MapGet("/sorteos", () => Results.Json(new { sorteos = sorteos.Select(s => new { s.id, s.name, s.type }) }));
auth.MapGet("/productos", () => Results.Json(productos));
auth.MapPost("/jugadas/validar", async (HttpRequest req) =>
{
    var reloj = Stopwatch.StartNew();
    var jugadas = await req.ReadFromJsonAsync<List<Jugada>>() ?? new();
    var valid = jugadas.Where(Valida).Select(Completar).ToList();
    var invalid = jugadas.Where(j => !valid.Contains(j)).ToList();
    return Results.Json(new { tiempo_ejecucion = reloj.Elapsed.TotalSeconds, valid, invalid });
});
auth.MapPost("/tickets", async (HttpRequest req) =>
{
    var jugadas = await req.ReadFromJsonAsync<List<Jugada>>() ?? new();
    if (jugadas.Count == 0) return Mensaje("El ticket no tiene jugadas", 400);
    if (!jugadas.All(Valida)) return Mensaje("El ticket tiene jugadas inválidas", 400);
    var t = Vender(jugadas);
    return Results.Json(new { ticket = t, t.jugadas });
});
auth.MapGet("/tickets", (string? since, string? until) => Results.Json(Lista(since, until)));
auth.MapGet("/tickets/{id:int}", (int id) => ConTicket(id, t => new { t.jugadas }));
auth.MapGet("/tickets/{id:int}/reimprimir", (int id) => ConTicket(id, t => new { ticket = t, t.jugadas }));
auth.MapGet("/tickets/{id:int}/duplicado", (int id) => ConTicket(id, t => new { loterias = t.jugadas }));
auth.MapGet("/tickets/{id:int}/repetir", (int id) => ConTicket(id, t =>
    t.jugadas.GroupBy(j => j.type!).ToDictionary(g => g.Key, g => g.Select(j => new { j.number, j.type, j.name }))));
auth.MapGet("/tickets/{id:int}/repetir/nuevo", (int id) =>
{
    lock (estado)
        return Buscar(id) is { } t
            ? Results.Json(t.jugadas.GroupBy(j => j.type!).ToDictionary(g => g.Key,
                g => g.GroupBy(j => j.number!).ToDictionary(n => n.Key, n => n.Sum(j => j.amount))))
            : Results.Text("[]", "application/json");
});
auth.MapPost("/tickets/anular", async (HttpRequest req) =>
{
    var id = Campo(await req.ReadFromJsonAsync<JsonElement>(), "id");
    lock (estado)
    {
        var t = int.TryParse(id, out var n) ? Buscar(n) : null;
        if (t == null) return Mensaje($"El ticket {id} no existe");
        if (t.status != "ACTIVO") return Mensaje($"El ticket {id} no se puede anular: está {t.status}");
        t.status = "ANULADO";
        return Mensaje($"Ticket {id} anulado");
    }
});
auth.MapPost("/tickets/{id:int}/email", async (int id, HttpRequest req) =>
{
    var data = Campo(await req.ReadFromJsonAsync<JsonElement>(), "data") ?? "";
    lock (estado)
        if (Buscar(id) == null) return Mensaje($"El ticket {id} no existe", 404);
    var direcciones = data.Split(',', ';').Select(d => d.Trim()).Where(d => d.Length > 0).ToList();
    var correo = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");
    return Results.Json(new { valid = direcciones.Where(d => correo.IsMatch(d)), invalid = direcciones.Where(d => !correo.IsMatch(d)) });
});
auth.MapGet("/ventas", () => { lock (estado) return Results.Json(new { ventas = Cuadre(Vigentes().SelectMany(t => t.jugadas), Pagadas()) }); });
auth.MapGet("/ventas/sorteos", () =>
{
    lock (estado)
        return Results.Json(new { ventas = Vigentes().SelectMany(t => t.jugadas).GroupBy(j => j.sorteo!).ToDictionary(g => g.Key, g => g.Sum(j => j.amount)) });
});
auth.MapGet("/ventas/productos", () =>
{
    lock (estado)
        return Results.Json(productos.Select(p =>
        {
            bool DelProducto(Jugada j) => SorteoDe(j.sorteo_id)!.product == p.id;
            var c = Cuadre(Vigentes().SelectMany(t => t.jugadas).Where(DelProducto), Pagadas().Where(DelProducto));
            return new { c.ventas, c.premios, c.comision, product = p };
        }).ToList());
});
auth.MapGet("/loterias", () => Results.Json(new
{
    loterias = sorteos.Select(s => new { sorteo_id = s.id, sorteo = s.name, s.lotery, lotery_hour = s.hour, s.type }),
}));
auth.MapGet("/resultados", () => Results.Json(sorteos.Where(s => s.result != null).Select(s => new
{
    lottery = new { s.id, s.name, s.type },
    product = productos.First(p => p.id == s.product),
    brand = new { id = s.marca, name = s.lotery },
    s.result,
})));
auth.MapGet("/notificaciones", () => { lock (estado) return Results.Json(new { pending = notificaciones.Any(n => !n.saw), notifications = notificaciones }); });
auth.MapPost("/notificaciones/vistas", () =>
{
    lock (estado)
    {
        notificaciones.ForEach(n => n.saw = true);
        return Results.Json(new { pending = false, notifications = notificaciones });
    }
});

app.Run();

record Producto(int id, string name);
record Totales(decimal ventas, decimal premios, decimal comision);
record Sorteo(int id, int marca, string lotery, string hour, string type, int product, string? result)
{
    public string name => lotery + " " + hour;
}
class Jugada
{
    public int id { get; set; }
    public decimal amount { get; set; }
    public string? name { get; set; }
    public string? number { get; set; }
    public string? type { get; set; }
    public string? lotery { get; set; }
    public string? lotery_hour { get; set; }
    public string? sorteo { get; set; }
    public int sorteo_id { get; set; }
}
class TicketRec
{
    public int id { get; set; }
    public string serial { get; set; } = "";
    public string date => fecha.ToString("yyyy-MM-dd HH:mm:ss");
    public decimal amount { get; set; }
    public string status { get; set; } = "";
    [JsonIgnore] public DateTime fecha { get; set; }
    [JsonIgnore] public List<Jugada> jugadas { get; set; } = new();
}
class Notificacion
{
    public int id { get; set; }
    public int inbox_id { get; set; }
    public string title { get; set; } = "";
    public string body { get; set; } = "";
    public bool saw { get; set; }
}
