/*
 * Turns a tree of menu items into MudBlazor navigation links and collapsible groups. Each Opcion
 * becomes a link. Each Grupo becomes a group whose body is another Menu given that group's child
 * list, so nesting depth follows the data. A group's open state is kept on the Grupo object itself
 * and written back by ExpandedChanged.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;

namespace Dalrazo.Blazor.Componentes;
public class Menu : ComponentBase
{
    #region Propiedades
    [Parameter] public List<Elemento> Elementos { get; set; }
    #endregion

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Elementos must be non-null. Sequence numbers repeat on every pass, which Blazor allows
        // inside loops; because no keys are set, items are matched by position when the list
        // changes.
        foreach (var elemento in Elementos)
        {
            // Any other Elemento subclass renders nothing.
            if (elemento is Opcion opcion)
            {
                builder.OpenComponent<MudNavLink>(0);
                builder.AddAttribute(1, "Href", opcion.Href);
                builder.AddAttribute(2, "Icon", opcion.Icono);
                builder.AddAttribute(3, "IconColor", Color.Inherit);
                builder.AddAttribute(4, "ChildContent", (RenderFragment)(contenido =>
                {
                    contenido.AddContent(5, opcion.Titulo);
                }));
                builder.CloseComponent();
            }
            else if (elemento is Grupo grupo)
            {
                builder.OpenComponent<MudNavGroup>(6);
                builder.AddAttribute(7, "Title", grupo.Titulo);
                builder.AddAttribute(8, "Icon", grupo.Icono);
                builder.AddAttribute(9, "IconColor", Color.Inherit);
                builder.AddAttribute(10, "Expanded", grupo.Expanded);
                // Writing back to the item keeps a group expanded across re-renders, because each
                // render reads grupo.Expanded again.
                builder.AddAttribute(11, "ExpandedChanged", EventCallback.Factory.Create<bool>(this, valor => { grupo.Expanded = valor; }));
                builder.AddAttribute(12, "ChildContent", (RenderFragment)(contenido =>
                {
                    contenido.OpenComponent<Menu>(13);
                    contenido.AddAttribute(14, nameof(Elementos), grupo.Elementos);
                    contenido.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }
    }

    public abstract class Elemento
    {
        public string Titulo { get; set; }
        public string Icono { get; set; }
    }
    public class Grupo : Elemento
    {
        public bool Expanded { get; set; }
        /// <summary>
        /// Defaults to empty, so a group with no children renders an empty nested Menu instead of
        /// iterating null.
        /// </summary>
        public List<Elemento> Elementos { get; set; } = new();
    }

    public class Opcion : Elemento
    {
        public string Href { get; set; }
    }
}
