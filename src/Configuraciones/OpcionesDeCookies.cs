/*
 * Cookie settings bound from configuration; the minutes are added to the current local time for
 * each cookie written.
 */
namespace Dalrazo.Blazor.Configuraciones;

public class OpcionesDeCookies
{
    public int MinutosExpiracion { get; set; }
}
