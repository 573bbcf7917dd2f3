/*
 * Starts the rating updater. On startup it hooks an assembly resolver that looks in a dnMention
 * subfolder, records whether any command-line argument was given, builds the view model and shows
 * it in a modal window, then saves the user settings. Any exception during startup is passed to
 * SaveError, which the view model also uses, and the application shuts down. HasAppParameter
 * decides whether errors appear in message boxes or on the console.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using dnView;
using dnView.Views;
using dnViewBase.Interfaces;
using RatingUpdate.Properties;
using RatingUpdaterWpf;

namespace RatingUpdaterWpf
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Set in OnStartup before anything can fail. It is true when at least one argument was
        /// passed, whether or not that argument parses as a number.
        /// </summary>
        public static bool HasAppParameter { get; private set; }

        protected override void OnStartup(StartupEventArgs e)
        {
            AppendAssemblyResolver();
            HasAppParameter = e.Args != null && e.Args.Count() > 0;
            try
            {
                // LoadApp blocks in ShowDialog until the window closes, so settings are saved only
                // after the run, and not at all if startup throws.
                LoadApp(e.Args);
                Settings.Default.Save();
            }
            catch (Exception ex)
            {
                App.SaveError(ex, true);
                Application.Current.Shutdown();
            }
        }

        private void AppendAssemblyResolver()
        {
            AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
        }

        private void LoadApp(string[] args)
        {
            IViewModel viewModel = new RatingUpdateViewModel();
            int dependencyMankey = 0;
            if (args != null && args.Length > 0)
            {
                // When the first argument isn't an integer, TryParse sets the key to 0; for
                // example "abc" gives 0 and "12" gives 12.
                int.TryParse(args.FirstOrDefault(), out dependencyMankey);
            }
            WindowView window = new WindowView() { DataContext = viewModel, Height = 757, Width = 600, ShowInTaskbar = true, WindowStartupLocation = WindowStartupLocation.CenterScreen };
            ViewStack.Add(window);
            viewModel.Init(dependencyMankey);
            window.ShowDialog();
        }

        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            var requestedAssemblyFileName = Path.Combine(".\\dnMention", new AssemblyName(args.Name).Name);
            if (!requestedAssemblyFileName.ToLower().EndsWith(".dll"))
            {
                requestedAssemblyFileName += ".dll";
            }
            if (File.Exists(requestedAssemblyFileName))
            {
                return Assembly.UnsafeLoadFrom(requestedAssemblyFileName);
            }
            return null;
        }

        /// <summary>
        /// Appends an entry to ratingUpdaterError.log in the current directory; if the file can't
        /// be written, a message box shows why. With showErrorToCustomer set, the error is also
        /// shown: in a message box in interactive use, or on the console with a wait for a key when
        /// started with an argument.
        /// </summary>
        internal static void SaveError(Exception ex, bool showErrorToCustomer = false)
        {
            var errorTxt = ex.Message + Environment.NewLine + ex.StackTrace;
            try
            {
                using (StreamWriter sw = File.AppendText(Path.Combine(Directory.GetCurrentDirectory(), "ratingUpdaterError.log")))
                {
                    sw.WriteLine(DateTime.Now.ToString() + "\t" + Environment.MachineName + "\\" + Environment.UserName);
                    sw.WriteLine("Exception: " + errorTxt);
                    sw.WriteLine("Source: " + ex.Source);

                    if (ex.InnerException != null)
                    {
                        sw.WriteLine("Inner Exception: " + ex.InnerException.Message);
                        sw.WriteLine(ex.InnerException.StackTrace);
                    }
                    sw.Dispose();
                }
            }
            catch (Exception ex2)
            {
                errorTxt = ex2.Message + Environment.NewLine + ex.StackTrace;
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    MessageBox.Show(errorTxt, "Logdatei speichern Fehler", MessageBoxButton.OK);
                }));
            }
            if (showErrorToCustomer)
            {
                if (!HasAppParameter)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        MessageBox.Show(errorTxt, "Fehler", MessageBoxButton.OK, MessageBoxImage.Error);
                    }));
                }
                else
                {
                    Console.WriteLine(errorTxt);
                    Console.ReadKey();
                }
            }
        }
    }
}
