/*
 * Initialize only sets a static flag on its first call and does nothing else. GetActionGroup by
 * type forwards the type's full name to the name overload, which returns null for every name, so
 * no action group is ever found.
 */
namespace Stetic    {    internal class Gui    {        private static bool initialized;                public Gui()        {        }                internal static void Initialize(global::Gtk.Widget iconRenderer)        {            if ((Stetic.Gui.initialized == false)) {                Stetic.Gui.initialized = true;            }        }    }internal class ActionGroups        {
            public ActionGroups ()
            {
            }
            
            public static global::Gtk.ActionGroup GetActionGroup (global::System.Type type)
            {
                return GetActionGroup (type.FullName);
            }
            
            public static global::Gtk.ActionGroup GetActionGroup (string name)
            {
                return null;
            }
        }
}
