using Bunit;
using Dalrazo.Blazor.Componentes;
using Dalrazo.Core.Filtros;
using Xunit;

namespace Dalrazo.Blazor.Tests;

public class DalrazoTablaTests
{
    public record Fila(string Nombre, string Ciudad);

    record Llamada(string Condicion, string Ordenacion, int Pagina, int Elementos);

    readonly List<Llamada> llamadas = new();
    readonly List<Fila> filas = Enumerable.Range(1, 25).Select(i => new Fila("Fila" + i, i % 2 == 0 ? "Lugo" : "Vigo")).ToList();

    Task<DatosTabla<Fila>> CargaDeDatos(Condicion p_condicion, Ordenacion p_ordenacion, int p_pagina, int p_elementos)
    {
        llamadas.Add(new(p_condicion.ToString(), p_ordenacion.ToString(), p_pagina, p_elementos));
        return Task.FromResult(new DatosTabla<Fila>
        {
            TotalElementos = filas.Count,
            Datos = filas.Skip((p_pagina - 1) * p_elementos).Take(p_elementos).ToList(),
            Filtros = new List<DatoFiltro>
            {
                new()
                {
                    Nombre = "Ciudad", Etiqueta = "Ciudad",
                    Valores = new List<DatoValorDeFiltro> { new() { Valor = "Lugo", Cantidad = 12 }, new() { Valor = "Vigo", Cantidad = 13 } }
                }
            }
        });
    }

    static readonly List<InfoColumna<Fila>> columnas = new()
    {
        new() { Nombre = "Nombre", Etiqueta = "Nombre", ValorTexto = f => f.Nombre },
        new() { Nombre = "Ciudad", Etiqueta = "Ciudad", ValorTexto = f => f.Ciudad },
    };

    IRenderedComponent<DalrazoTabla<Fila>> Renderiza(BunitContext p_contexto, Action<ComponentParameterCollectionBuilder<DalrazoTabla<Fila>>>? p_mas = null) =>
        p_contexto.Render<DalrazoTabla<Fila>>(p =>
        {
            p.Add(c => c.Columnas, columnas).Add(c => c.CargaDeDatos, CargaDeDatos);
            p_mas?.Invoke(p);
        });

    [Fact]
    public async Task PrimeraCargaMuestraLaPrimeraPagina()
    {
        await using var l_contexto = Contexto.Crea();
        var l_tabla = Renderiza(l_contexto);

        l_tabla.WaitForAssertion(() => Assert.Contains("Fila10", l_tabla.Markup));
        Assert.DoesNotContain("Fila11", l_tabla.Markup);
        Assert.Equal(new Llamada("", "", 1, 10), llamadas.Single());
    }
}
