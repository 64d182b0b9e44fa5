/*
 * Starts the application. Main wraps Run so that any exception escaping it is shown by
 * HandleMainException. Run registers process-wide handlers, sets WinForms defaults and splits the
 * arguments into switches and file paths. It then shows a splash screen unless "nologo" was
 * passed, starts the services and runs the main form's message loop. The splash closes when the
 * main form raises Ready, and services shut down on ApplicationExit. All state is static: the
 * argument lists, the splash form and a provider factory created on first use.
 */
using DbStudio.Core;
using DbStudio.Data.Common;
using DbStudio.Gui;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;

namespace DbStudio
{
    internal class DbStudioMain
    {
        #region Private Member Variables & Constants

        private static SplashScreenForm _splashScreen;
        private static DbEngineProviderFactory _dbProviderFactory;

        private static List<string> _parameterList = new List<string>();
        private static List<string> _requestedFileList = new List<string>();

        #endregion

        #region Main

        [STAThread]
        internal static void Main(string[] args)
        {
            try
            {
                Run(args);
            }
            catch (Exception ex)
            {
                HandleMainException(ex);
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns a new array each time, so callers cannot change the stored list.
        /// </summary>
        internal static string[] RequestedFileList
        {
            get
            {
                return _requestedFileList.ToArray();
            }
        }

        internal static DbEngineProviderFactory DbProviderFactory
        {
            get
            {
                // Created on first access and reused afterwards.
                if (_dbProviderFactory == null)
                    _dbProviderFactory = new DbEngineProviderFactory();

                return _dbProviderFactory;
            }
        }

        #endregion

        #region Private Methods

        private static void ShowSplashScreen()
        {
            _splashScreen = new SplashScreenForm();
            _splashScreen.Show();
        }

        /// <summary>
        /// Called both from the Ready handler and from the exception path; nulling the field makes
        /// a second call a no-op, and errors while closing are ignored.
        /// </summary>
        private static void HideSplashScreen()
        {
            try
            {
                if (_splashScreen != null)
                {
                    _splashScreen.Close();
                    _splashScreen.Dispose();
                    _splashScreen = null;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Example: {"--nologo", "/x", "a.sql", ""} gives switches "nologo" and "x" and the file
        /// "a.sql"; the empty string is skipped. Only a leading "--" strips two characters, so
        /// "//x" becomes the switch "/x".
        /// </summary>
        private static void SetCommandLineArgs(string[] args)
        {
            _requestedFileList.Clear();
            _parameterList.Clear();

            foreach (string s in args)
            {
                if (s.Length == 0)
                    continue;

                if (s[0] == '-' || s[0] == '/')
                {
                    int arg_index = 1;
                    if (s.Length >= 2 && s[0] == '-' && s[1] == '-')
                        arg_index = 2;
                    _parameterList.Add(s.Substring(arg_index));
                    continue;
                }

                _requestedFileList.Add(s);
            }
        }

        private static void Run(string[] args)
        {
            ExceptionForm.RegisterExceptionFormForUnhandledExceptions();

            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
            AppDomain.CurrentDomain.FirstChanceException += CurrentDomain_FirstChanceHandler;

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(true);

            // Turns off the WinForms check that throws when a control is used from a thread other
            // than its own, for every control in the process.
            Control.CheckForIllegalCrossThreadCalls = false;

            SetCommandLineArgs(args);

            Logger.Info(string.Format("DbStudio started at {0}", DateTime.Now.ToString()));

            // The match ignores case, so "-NoLogo" and "/nologo" both suppress the splash.
            if (!(_parameterList.Where(i => i.Equals("nologo", StringComparison.OrdinalIgnoreCase)).LongCount() > 0))
                ShowSplashScreen();

            RunApplication();
        }

        private static void RunApplication()
        {
            // Services are started before MainForm.Instance is first read; Application.Run then
            // blocks until the main form closes.
            InitializeServices();

            MainForm mainForm = MainForm.Instance;
            mainForm.Ready += (a, b) =>
            {
                HideSplashScreen();
            };
            Application.Run(mainForm);
        }

        private static void InitializeServices()
        {
            PropertyService.InitializeService(FileUtility.AppDataBasePath, FileUtility.AppDataDirectory, FileUtility.ApplicationName);
            EnvironmentService.InitializeService();
            FileService.InitializeService();

            // Ties ShutdownServices to application exit, which unloads files and then saves
            // properties.
            Application.ApplicationExit += Application_ApplicationExit;
        }

        private static void ShutdownServices()
        {
            Logger.Info(string.Format("DbStudio shutting down at {0}", DateTime.Now.ToString()));

            FileService.Unload();
            PropertyService.Save();
        }

        private static void HandleMainException(Exception ex)
        {
            HideSplashScreen();

            try
            {
                // Runs the error form in its own message loop; if that also fails, a plain message
                // box shows the exception text.
                Application.Run(new ExceptionForm(ex, "Unhandled exception terminated DbStudio", true));
            }
            catch
            {
                MessageBox.Show(ex.ToString(), "Critical error (cannot use ExceptionForm)");
            }
        }

        #endregion

        #region Event Handlers

        private static System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            return AssemblyResolver.Resolve(args.Name);
        }

        private static void CurrentDomain_FirstChanceHandler(object source, FirstChanceExceptionEventArgs e)
        {
            // Logs every first-chance exception, including ones that are caught and handled later.
            Logger.Error("FirstChanceException", e.Exception);
        }

        private static void Application_ApplicationExit(object sender, EventArgs e)
        {
            ShutdownServices();
        }

        #endregion
    }
}
