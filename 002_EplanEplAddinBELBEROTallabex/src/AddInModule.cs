/*
 * Puts the add-in into the EPLAN add-in lifecycle. It asks to be loaded at startup and adds a menu
 * item bound to the transfer action once the GUI is initialized. It removes that item again when
 * the add-in is unregistered.
 */
namespace Eplan.EplAddin.BELBERO.Tallabex
{
    using System;
    using System.Windows.Forms;
    using Eplan.EplApi.ApplicationFramework;
    using Eplan.EplApi.Gui;

    /// <summary>
    /// Registers the menu entry that triggers the action named "TallabexTransfer"; the entry's
    /// command string must match the name set in TallabexTransferAction.OnRegister.
    /// </summary>
    public class AddInModule : IEplAddIn
    {
        public bool OnRegister(ref bool bLoadOnStart) {
            // Setting this to true requests loading at startup, so OnInitGui runs and the menu
            // item appears without loading the add-in by hand.
            bLoadOnStart = true;
            return true;
        }

        private void AddMenuPoint() {
            Eplan.EplApi.Gui.Menu menu = new Eplan.EplApi.Gui.Menu();
            try {
                menu.AddMenuItem("WP transfer data", "TallabexTransfer");
            }
            catch (Exception exception) {
                MessageBox.Show(exception.Message);
            }
        }

        public bool OnUnregister() {
            Eplan.EplApi.Gui.Menu menu = new Eplan.EplApi.Gui.Menu();
            try {
                // The label and action name here must match those used in AddMenuPoint.
                menu.RemoveMenuItem("WP transfer data", "TallabexTransfer");
            }
            catch (Exception exception) {
                MessageBox.Show(exception.Message);
            }
            return true;
        }

        public bool OnInit() {
            return true;
        }

        public bool OnInitGui() {
            // Errors from AddMenuPoint are shown in a message box and do not fail GUI
            // initialization, since true is returned regardless.
            this.AddMenuPoint();
            return true;
        }

        public bool OnExit() {
            return true;
        }
    }
}
