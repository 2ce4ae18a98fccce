/*
 * Checks the history of panels that AdminWorkPlace.Refresh appends to Agency's shared list, and
 * how GoBack moves through it.
 */
using System.Collections;
using System.Windows.Forms;
using UFIDA.U8.Workflow.Admin.UI;
using Xunit;

namespace WorkflowAdmin.Tests
{
    // The work area's history of opened panels: at most six, a FlowInstanceInfo panel goes first, else the oldest.
    [Collection("admin")]
    public class WorkPlaceHistoryTests
    {
        [Fact]
        public void KeepsSixPanelsAndDropsTheInstancePanelFirst()
        {
            // Clears Agency's shared state left by earlier tests.
            Agency.Dispose();
            using (AdminMain form = new AdminMain())
            {
                AdminWorkPlace work = form.getAdminWorkPlace();
                ArrayList history = Agency.GetUserControlList();
                history.Clear();
                UserControl[] panels = new UserControl[8];
                for (int i = 0; i < panels.Length; i++) panels[i] = new UserControl();

                FlowInstanceInfo info = new FlowInstanceInfo();
                work.Refresh(panels[0]);
                work.Refresh(info);
                // Trace: p0, info, p1, p2, p3 and p4 make six entries.
                for (int i = 1; i <= 4; i++) work.Refresh(panels[i]);
                Assert.Equal(6, history.Count);

                // The seventh panel drops info, not the older p0.
                work.Refresh(panels[5]);
                Assert.Equal(6, history.Count);
                Assert.False(history.Contains(info));
                Assert.Same(panels[0], history[0]);

                // With no info left, the oldest entry, p0, is dropped.
                work.Refresh(panels[6]);
                Assert.Equal(6, history.Count);
                Assert.False(history.Contains(panels[0]));
                Assert.Same(panels[6], work.CurrentControl);

                // Back at the oldest stays there; a new panel still goes to the end.
                for (int i = 0; i < 7; i++) work.GoBack();
                Assert.Same(panels[1], work.CurrentControl);
                work.Refresh(panels[7]);
                Assert.Same(panels[7], history[5]);
            }
        }
    }
}
