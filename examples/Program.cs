/*
 * Builds a form holding a tree list, a tab control and a docked bar, creates the accessibles for
 * its child controls, then acts as a UI Automation client. It looks each control's accessible up
 * by window handle, prints its children and calls their pattern providers through dynamic
 * dispatch. Handlers on UiaCore print every event and property change raised along the way, so the
 * output shows what each pattern call set off. The order matters: the controls must be on the form
 * and their accessibles created before any lookup by handle, or TryGetAccessible returns null.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Autodesk.AdUiaSupport;
using Autodesk.UiaSupport;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Controls;
using DevExpress.XtraTab;
using DevExpress.XtraTreeList;
using UIAutomationCore;

namespace Autodesk.DevExpressUiaSupport.Example
{
    /// <summary>
    /// Does the host program's part, then drives the controls as a UI Automation client would
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            // Subscribed before anything is created so that no raised event is missed; _Id names
            // the sender by its automation id.
            UiaCore.AutomationEventRaised += (provider, eventId) =>
                Console.WriteLine($"event {eventId} from {_Id(provider)}");
            UiaCore.AutomationPropertyChangedEventRaised += (provider, propertyId, oldValue, newValue) =>
                Console.WriteLine($"property {propertyId} of {_Id(provider)}: '{oldValue}' -> '{newValue}'");

            using (var form = new Form { Text = "Example", ClientSize = new Size(400, 200) })
            {
                var treeList = new TreeList { Name = "treeList", Bounds = new Rectangle(0, 30, 200, 150) };
                treeList.Columns.Add().Caption = "Name";
                treeList.Columns.Add().Caption = "Size";
                var root = treeList.AppendNode(new object[] { "Root", 3 }, null);
                treeList.AppendNode(new object[] { "Child A", 1 }, root);
                treeList.AppendNode(new object[] { "Child B", 2 }, root);

                var tabControl = new XtraTabControl { Name = "tabs", Bounds = new Rectangle(200, 30, 200, 150) };
                tabControl.TabPages.Add(new XtraTabPage { Name = "general", Text = "General" });
                tabControl.TabPages.Add(new XtraTabPage { Name = "advanced", Text = "Advanced" });

                var bar = new DockedBarControl { Name = "bar", Dock = DockStyle.Top, Height = 24 };
                bar.AddItem(new BarButtonItem { Caption = "Open", Hint = "OpenFile" });
                var save = new BarButtonItem { Caption = "Save", Hint = "SaveFile" };
                save.ItemClick += (sender, e) => Console.WriteLine($"{e.Item.Caption} clicked");
                bar.AddItem(save);

                form.Controls.AddRange(new Control[] { treeList, tabControl, bar });
                form.Show();
                // Turned on before the accessibles exist, so events raised while they are built
                // and driven are not lost.
                UIASupport.IsUIARecordingEnabled = true;
                // The form gets no accessible of its own; a null parent makes each top-level
                // child's accessible a root.
                UiaObjectAccessor.CreateChildControlAccessible(form, null);

                var tree = UiaObjectAccessor.TryGetAccessible(treeList.Handle);
                _Print(tree);
                // The provider that the tree accessible returns for pattern 10019 offers
                // FindItemByProperty; 30005 is the property that GetPropertyValue answers with the
                // name, and a null start asks for the first match.
                dynamic rootNode = ((dynamic)tree.GetPatternProvider(10019)).FindItemByProperty(null, 30005, "Root");
                rootNode.GetPatternProvider(10015).Toggle();
                // No Application.Run loop is running, so work posted with BeginInvoke, as
                // UiaObjectAccessor.InvokeAsync does, runs only when DoEvents pumps the message
                // queue.
                Application.DoEvents();
                tree.Children.ForEach(_Print);
                ((dynamic)tree.Children[2]).GetPatternProvider(10002).SetValue("1:5");
                // Reads the value back from the control itself, to show whether SetValue reached
                // the node.
                Console.WriteLine($"Child B size: {treeList.FindNodeByID(2).GetDisplayText(treeList.Columns[1])}");

                var tabs = UiaObjectAccessor.TryGetAccessible(tabControl.Handle);
                tabs.Children.ForEach(_Print);
                ((dynamic)tabs.Children[1]).GetPatternProvider(10010).Select();
                Console.WriteLine($"selected tab: {tabControl.SelectedTabPage.Text}");

                var toolbar = UiaObjectAccessor.TryGetAccessible(bar.Handle);
                toolbar.Children.ForEach(_Print);
                ((dynamic)toolbar.Children[1]).GetPatternProvider(10000).Invoke();
                // Pumps once more so that the posted click runs and its handler prints before the
                // form is disposed.
                Application.DoEvents();
            }
        }

        private static object _Id(dynamic element)
        {
            return element.GetPropertyValue(30011);
        }

        private static void _Print(dynamic element)
        {
            // Property 30001 comes back as four values in the order left, top, width, height,
            // joined here with commas.
            var rect = string.Join(",", (double[])element.GetPropertyValue(30001));
            Console.WriteLine($"{element.GetPropertyValue(30005)}: id {_Id(element)}, control type {element.GetPropertyValue(30003)}, rect {rect}");
        }
    }
}
