/*
 * Wraps a JavaScript module of this library, imported lazily through IJSRuntime on the first
 * Prompt call and reused after that.
 */
using Microsoft.JSInterop;

namespace Dalrazo.Blazor;

public class ExampleJsInterop : IAsyncDisposable
{
    private readonly Lazy<Task<IJSObjectReference>> moduleTask;

    public ExampleJsInterop(IJSRuntime jsRuntime)
    {
        // Lazy makes every caller share one import task, and nothing is loaded until Value is
        // first read.
        moduleTask = new(() => jsRuntime
            .InvokeAsync<IJSObjectReference>("import", "./_content/Dalrazo.Blazor/exampleJsInterop.js")
            .AsTask());
    }

    public async ValueTask<string> Prompt(string message)
    {
        var modulo = await moduleTask.Value;
        return await modulo.InvokeAsync<string>("showPrompt", message);
    }

    public async ValueTask DisposeAsync()
    {
        // When the module was never imported, nothing is imported just to be disposed.
        if (moduleTask.IsValueCreated)
        {
            var modulo = await moduleTask.Value;
            await modulo.DisposeAsync();
        }
    }
}
