/*
 * Builds the application shell in code instead of markup. The constructor creates a MudBlazor
 * theme once per instance, and BuildRenderTree passes it to the theme provider. BuildRenderTree
 * then emits the dialog, snackbar and popover providers as siblings and fills a MudLayout. The one
 * piece of shared state is _drawerOpen: the app-bar button flips it, and each drawer writes back
 * to it through OpenChanged, so both drawer variants read the same value. Menu items arrive
 * through OpcionesDeMenu and are handed unchanged to the Menu component inside whichever drawer is
 * shown.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;

namespace Dalrazo.Blazor.Componentes;
/// <summary>
/// Page frame built by hand in BuildRenderTree: theme, dialog, snackbar and popover providers, then a layout
/// with a top bar, a drawer chosen by screen size, and the page body.
/// </summary>
public class BaseLayout : LayoutComponentBase
{
    /// <summary>
    /// Set only in the constructor, so every render passes the same theme object to the provider.
    /// </summary>
    private MudTheme theme;
    /// <summary>
    /// Starts false, so drawers begin closed. Both drawer variants share it, so resizing across the
    /// breakpoint keeps the open state.
    /// </summary>
    private bool _drawerOpen;

    #region Propiedades
    /// <summary>
    /// Passed straight to Menu.Elementos, which iterates it on every render, so it must be a
    /// non-null list.
    /// </summary>
    [Parameter]
    public List<Menu.Elemento> OpcionesDeMenu { get; set; }
    #endregion

    #region Constructor
    public BaseLayout()
    {
        // AppbarHeight feeds var(--mud-appbar-height), which the drawer styles below use.
        // Tertiary's eight-digit hex ends in 00, which makes its alpha channel fully transparent.
        theme = new MudTheme()
        {
            PaletteLight = new PaletteLight()
            {
                Primary = "#6ECBB8",
                PrimaryDarken = "#2F4858",
                PrimaryLighten = "#6ECBB8",
                TextPrimary = "#000000",
                PrimaryContrastText = "#FFFFFF",

                Secondary = "#383838",
                SecondaryDarken = "#121212",
                SecondaryLighten = "#969696",
                TextSecondary = "#101010",
                SecondaryContrastText = "#EEEEEE",

                Tertiary = "#FFFFFF00",
                TertiaryDarken = "#2F4858",
                TertiaryLighten = "#6ECBB8",
                TertiaryContrastText = "#000000",

                AppbarBackground = "#6ECBB8",
                Background = "#EFEFEF",
                ActionDefault = "#6ECBB8",

                DrawerText = "#000000",
                DrawerBackground = "#6ECBB8",
            },
            Typography = new Typography()
            {
                H1 = new H1() { FontSize = "2em", FontWeight = 400 },
                H2 = new H2() { FontSize = "1.5em", FontWeight = 400 },
                H3 = new H3() { FontSize = "1.17em", FontWeight = 600 },
                H4 = new H4() { FontSize = "1em", FontWeight = 600 },
                H5 = new H5() { FontSize = "0.83em", FontWeight = 400 },
                H6 = new H6() { FontSize = "1.5em", FontWeight = 400 },
                Default = new Default() { FontSize = "1em" },
                Body1 = new Body1() { FontSize = "1em" },
                Body2 = new Body2() { FontSize = "1em" },
                Button = new Button() { FontSize = "1em" }
            },
            LayoutProperties = new()
            {
                DrawerMiniWidthLeft = "65px",
                AppbarHeight = "50px"
            }
        };
    }
    #endregion

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers only need to be constant at each call site so the diff can match frames
        // across renders. They do not have to be consecutive, which is why the popover provider
        // can use 28.
        builder.OpenComponent<MudThemeProvider>(0);
        builder.AddAttribute(1, "Theme", theme);
        builder.CloseComponent();
        builder.OpenComponent<MudDialogProvider>(2);
        builder.CloseComponent();
        builder.OpenComponent<MudSnackbarProvider>(3);
        builder.CloseComponent();
        builder.OpenComponent<MudPopoverProvider>(28);
        builder.CloseComponent();
        builder.OpenComponent<MudLayout>(4);
        // Each nested RenderFragment uses its own builder parameter, so its frames land inside the
        // component that was just opened.
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(layout =>
        {
            layout.OpenComponent<MudAppBar>(6);
            layout.AddAttribute(7, "Style", "margin-left: 0; width: 100%;");
            layout.AddAttribute(8, "Elevation", 0);
            layout.AddAttribute(9, "ChildContent", (RenderFragment)(barra =>
            {
                barra.OpenComponent<MudIconButton>(10);
                barra.AddAttribute(11, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 18h18v-2H3v2zm0-5h18v-2H3v2zm0-7v2h18V6H3z\"/>");
                barra.AddAttribute(12, "Color", Color.Inherit);
                barra.AddAttribute(13, "Edge", Edge.Start);
                // Because this is the receiver, Blazor re-renders BaseLayout after the click, and
                // that render passes the new _drawerOpen value to the drawers.
                barra.AddAttribute(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, DrawerToggle));
                barra.CloseComponent();
                barra.AddContent(15, "DALRAZO");
            }));
            layout.CloseComponent();

            // Only one drawer is visible at a time. MudHidden hides its content at the given
            // breakpoint, so the Mini drawer shows from small screens up and the Temporary drawer
            // shows only on extra-small screens.
            layout.OpenComponent<MudBreakpointProvider>(16);
            layout.AddAttribute(17, "ChildContent", (RenderFragment)(puntos =>
            {
                puntos.OpenComponent<MudHidden>(18);
                puntos.AddAttribute(19, "Breakpoint", Breakpoint.Xs);
                // Mini variant; the style starts it below the bar and shortens it by the bar height.
                puntos.AddAttribute(20, "ChildContent", Cajon(DrawerVariant.Mini,
                    "margin-top: var(--mud-appbar-height); height: calc(100% - var(--mud-appbar-height));"));
                puntos.CloseComponent();

                puntos.OpenComponent<MudHidden>(21);
                puntos.AddAttribute(22, "Breakpoint", Breakpoint.SmAndUp);
                // The drawer starts one eighth of the bar height above the bar's bottom edge, and
                // its height shrinks by the same amount. With the 50px bar that is 50 - 50/8 =
                // 43.75px. The !important flag makes this margin win over other margin-top rules.
                puntos.AddAttribute(23, "ChildContent", Cajon(DrawerVariant.Temporary,
                    "        margin-top: calc(var(--mud-appbar-height) - var(--mud-appbar-height)/8) !important;\n        height: calc(100% - calc(var(--mud-appbar-height) - var(--mud-appbar-height)/8));"));
                puntos.CloseComponent();
            }));
            layout.CloseComponent();

            layout.OpenComponent<MudMainContent>(24);
            layout.AddAttribute(25, "Class", "px-4 pb-4");
            layout.AddAttribute(26, "ChildContent", (RenderFragment)(contenido =>
            {
                // Body is the routed page content that LayoutComponentBase supplies.
                contenido.AddContent(27, Body);
            }));
            layout.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Both drawers differ only in variant and style; the open flag and menu items are shared.
    /// </summary>
    private RenderFragment Cajon(DrawerVariant variante, string estilo) => cajon =>
    {
        // Numbering restarts at 0 because each returned fragment is a separate region, and
        // sequence numbers only need to be stable within it.
        cajon.OpenComponent<MudDrawer>(0);
        cajon.AddAttribute(1, "Color", Color.Secondary);
        cajon.AddAttribute(2, "Variant", variante);
        // With this off, hovering the Mini drawer does not widen it, so only the toggle opens it.
        cajon.AddAttribute(3, "OpenMiniOnHover", false);
        cajon.AddAttribute(5, "Style", estilo);
        // _drawerOpen is read when the fragment runs, not when Cajon is called, so each render
        // sees the current value.
        cajon.AddAttribute(6, "Open", _drawerOpen);
        // Binds the drawer both ways by hand: a close reported by the drawer updates the flag, so
        // the next toggle click flips from the right state.
        cajon.AddAttribute(7, "OpenChanged", EventCallback.Factory.Create<bool>(this, valor => { _drawerOpen = valor; }));
        cajon.AddAttribute(8, "ChildContent", (RenderFragment)(navegacion =>
        {
            navegacion.OpenComponent<MudNavMenu>(9);
            navegacion.AddAttribute(10, "ChildContent", (RenderFragment)(opciones =>
            {
                opciones.OpenComponent<Menu>(11);
                // Both drawers receive the same list instance, so a group's Expanded state, which
                // is stored on the item, carries over between the Mini and Temporary drawers.
                opciones.AddAttribute(12, nameof(Menu.Elementos), OpcionesDeMenu);
                opciones.CloseComponent();
            }));
            navegacion.CloseComponent();
        }));
        cajon.CloseComponent();
    };

    private void DrawerToggle()
    {
        _drawerOpen = !_drawerOpen;
    }
}
