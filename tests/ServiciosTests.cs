/*
 * Checks that Modulo registers MudBlazor's dialog service and a cookie service whose reads and
 * writes go through JS interop with an expiry taken from configuration. It also checks that
 * ExampleJsInterop imports its JS module only when first used, only once, and not at all on
 * dispose.
 */
using Bunit;
using Dalrazo.Blazor.Servicios;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using Xunit;

namespace Dalrazo.Blazor.Tests;

public class ServiciosTests
{
    [Fact]
    public async Task ModuloRegistraMudBlazorYLasCookiesConSusMinutos()
    {
        // Expiry is set to 30 minutes. Strict mode makes any JS call without a setup fail.
        await using var l_contexto = new Contexto(new() { ["OpcionesDeCookies:MinutosExpiracion"] = "30" });
        l_contexto.JSInterop.Mode = JSRuntimeMode.Strict;
        // The write setup accepts any arguments, and its result is set only after EscribeAsync has
        // started, so the task is awaited afterwards.
        var l_escritura = l_contexto.JSInterop.Setup<object>("WriteCookie.WriteCookie", _ => true);
        l_contexto.JSInterop.Setup<string>("ReadCookie.ReadCookie", "sesion").SetResult("abc");

        Assert.NotNull(l_contexto.Services.GetService<IDialogService>());
        var l_cookies = l_contexto.Services.GetRequiredService<IServicioDeCookies>();
        var l_tarea = l_cookies.EscribeAsync("sesion", "abc");
        l_escritura.SetResult(null!);
        await l_tarea;

        var l_argumentos = l_escritura.Invocations.Single().Arguments;
        Assert.Equal(new object?[] { "sesion", "abc" }, l_argumentos.Take(2));
        // The third argument is the expiry date. The 29-to-30-minute window allows for time
        // passing between the write and the check.
        Assert.InRange((DateTime)l_argumentos[2]! - DateTime.Now, TimeSpan.FromMinutes(29), TimeSpan.FromMinutes(30));
        Assert.Equal("abc", await l_cookies.LeeAsync("sesion"));
    }

    [Fact]
    public async Task ElInteropImportaSuModuloUnaVezYSoloLoLiberaSiLoImporto()
    {
        await using var l_contexto = new Contexto();
        var l_modulo = l_contexto.JSInterop.SetupModule("./_content/Dalrazo.Blazor/exampleJsInterop.js");
        l_modulo.Setup<string>("showPrompt", "¿Nombre?").SetResult("Ana");

        // An instance disposed without use makes no import call.
        await using (var l_sinUso = new ExampleJsInterop(l_contexto.JSInterop.JSRuntime)) { }
        Assert.Empty(l_contexto.JSInterop.Invocations["import"]);

        await using var l_interop = new ExampleJsInterop(l_contexto.JSInterop.JSRuntime);
        Assert.Equal("Ana", await l_interop.Prompt("¿Nombre?"));
        Assert.Equal("Ana", await l_interop.Prompt("¿Nombre?"));
        // Two prompts from one instance share a single import.
        Assert.Single(l_contexto.JSInterop.Invocations["import"]);
    }
}
