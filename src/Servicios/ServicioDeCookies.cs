/*
 * Reads and writes browser cookies by calling named JavaScript functions through IJSRuntime, using
 * the configured expiry minutes.
 */
using Microsoft.Extensions.Options;
using Microsoft.JSInterop;
using Dalrazo.Blazor.Configuraciones;

namespace Dalrazo.Blazor.Servicios;

public class ServicioDeCookies : IServicioDeCookies
{
    readonly IJSRuntime jsRuntime;
    readonly OpcionesDeCookies opciones;

    public ServicioDeCookies(IJSRuntime p_jsRuntime, IOptions<OpcionesDeCookies> p_opciones)
    {
        jsRuntime = p_jsRuntime;
        // The options are read once, so each instance keeps the expiry it was created with.
        opciones = p_opciones.Value;
    }

    public async Task EscribeAsync(string p_clave, string p_valor) =>
        await jsRuntime.InvokeAsync<object>("WriteCookie.WriteCookie", p_clave, p_valor, DateTime.Now.AddMinutes(opciones.MinutosExpiracion));

    public async Task<string> LeeAsync(string p_clave) =>
        await jsRuntime.InvokeAsync<string>("ReadCookie.ReadCookie", p_clave);
}
