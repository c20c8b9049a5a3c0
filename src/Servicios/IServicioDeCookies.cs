/*
 * Contract for writing and reading a cookie value by key, asynchronously.
 */
namespace Dalrazo.Blazor.Servicios;

public interface IServicioDeCookies
{
    Task EscribeAsync(string p_clave, string p_valor);

    Task<string> LeeAsync(string p_clave);
}
