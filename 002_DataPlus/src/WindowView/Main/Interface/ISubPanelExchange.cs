/*
 * Declares a sub panel kind, internal to the assembly, that extends ISubPanel with a settable
 * exchange definition.
 */
using DataPlus.Engine.Operation.Definition.Exchange;
using DataPlus.Engine.Operation.Executor.Shared;
using DataPlus.Engine.Operation.Interface;

namespace DataPlus.WPFGUI.WindowView.Main.Interface
{
    internal interface ISubPanelExchange : ISubPanel
    {
        DefinitionExchange DefinitionExchange { get; set; }
    }
}
