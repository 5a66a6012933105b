namespace Eplan.EplAddin.BELBERO.Tallabex
{
    using System;
    using System.Diagnostics;
    using System.Windows.Forms;
    using Eplan.EplApi.ApplicationFramework;
    using Eplan.EplApi.DataModel;
    using Eplan.EplApi.HEServices;

    public class TallabexTransferAction : IEplAction
    {
        public bool Execute(ActionCallingContext ctx) {
            try {
                Project project1 = null;
                try {
                    SelectionSet set1 = new SelectionSet();
                    project1 = set1.GetCurrentProject(false);
                }
                catch (Exception exception1) {
                    throw new ApplicationException("Cannot get current project.", exception1);
                }
                if (project1 == null) {
                    MessageBox.Show("Please open project to transform.", "Error.");
                    return false;
                }
                string text1 = project1.ProjectFullName;
                // The project is closed before the external program starts, so that program gets
                // the project files unopened.
                project1.Close();
                try {
                    using (Process process1 = Process.Start("TallabexTransfer", "/8 /Lde /Projectname \"" + text1 + "\"")) {
                        // Blocks until the external program ends, so the project is not reopened while
                        // it still runs.
                        process1.WaitForExit();
                    }
                }
                finally {
                    // Runs even if starting the process fails, so the closed project is always
                    // reopened.
                    new ProjectManager().OpenProject(text1);
                }
            }
            catch (Exception exception2) {
                // Errors are shown here and still return true; only the no-project case returns
                // false.
                MessageBox.Show(exception2.Message, "Error during executing application.");
            }
            return true;
        }

        public bool OnRegister(ref string Name, ref int Ordinal) {
            // Must match the command string used by the menu entry in AddInModule.
            Name = "TallabexTransfer";
            Ordinal = 20;
            return true;
        }

        public void GetActionProperties(ref ActionProperties actionProperties) {
            actionProperties.Description = "BribeliaTranser";
        }
    }
}
