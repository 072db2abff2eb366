/*
 * Holds a login and a main-window implementation, set in the constructor or later through the
 * properties, and RunSystem asks the login whether to show the main window.
 */
using System;

namespace SystemFramework
{
    public class Run:IRunSystem
    {
        private ILogin _iLogin;

        public ILogin CurILogin
        {
            get { return _iLogin; }
            set => _iLogin = value;
        }

        private IMainWindow _iMainWindow;

        public IMainWindow CurMainWindow
        {
            get { return _iMainWindow; }
            set => _iMainWindow = value;
        }

        public Run(ILogin MyLogin, IMainWindow MyMainWindow)
        {
            CurILogin = MyLogin;
            CurMainWindow = MyMainWindow;
        }

        public void RunSystem()
        {
            // Missing instances are only reported on the console; only a null login ends the
            // method early.
            if (CurILogin == null)
                Console.WriteLine("ILogin,实例为空.");
            if (CurMainWindow == null)
                Console.WriteLine("IMainWindow,实例为空.");
            if (CurILogin == null)
                return;

            // The login window is never opened here; the main window is shown only when the login
            // returns true and a main window is set.
            if (CurILogin.IsCanShowMainWindow() && CurMainWindow != null)
                CurMainWindow.GetMainWindow.Show();
        }
    }
}
