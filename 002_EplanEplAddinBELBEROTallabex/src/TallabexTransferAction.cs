/*
 * Hands the open project to the external TallabexTransfer program. It records the project's full
 * name, closes the project, runs the program with that name, waits for it to exit and then reopens
 * the project. Errors are shown in a message box and are not propagated.
 */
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
                Project project = null;
                try {
                    SelectionSet selection = new SelectionSet();
                    project = selection.GetCurrentProject(false);
                }
                catch (Exception exception) {
                    throw new ApplicationException("Cannot get current project.", exception);
                }
                // A null project means none is open; this is the only path that returns false,
                // while errors caught below still return true.
                if (project == null) {
                    MessageBox.Show("Please open project to transform.", "Error.");
                    return false;
                }
                // The path is captured before closing because the reopen in the finally block
                // needs only this string.
                string projectName = project.ProjectFullName;
                project.Close();
                try {
                    using (Process process = Process.Start("TallabexTransfer", "/8 /Lde /Projectname \"" + projectName + "\"")) {
                        process.WaitForExit();
                    }
                }
                finally {
                    // This runs whether the program finished, failed to start or threw, so the
                    // closed project is reopened in every case.
                    new ProjectManager().OpenProject(projectName);
                }
            }
            catch (Exception exception) {
                MessageBox.Show(exception.Message, "Error during executing application.");
            }
            return true;
        }

        public bool OnRegister(ref string Name, ref int Ordinal) {
            Name = "TallabexTransfer";
            Ordinal = 20;
            return true;
        }

        public void GetActionProperties(ref ActionProperties actionProperties) {
            actionProperties.Description = "BribeliaTranser";
        }
    }
}
