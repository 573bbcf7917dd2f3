/*
 * Recomputes customer ratings and writes them back to the customer table. Init finds connection
 * data from the current directory, opens a raw SqlConnection for updates and a separate _dbContext
 * for reads, and, when a key was passed in, runs the update at once and shuts the app down.
 * UpdateKundenRating loads the rating bands, the customer numbers and, per customer, the bills;
 * GetNewRatingName picks a band, and SetNewRatingInCustomerTable writes it. The query methods and
 * the update report SQL failures through the shared _internalSqlException field instead of
 * throwing, so callers check that field after each call.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using dnData;
using dnData.MentionDbContext;
using dnEntity.Enums.Mention;
using dnEntity.Models.Mention;
using dnUtility;
using dnView.Services;
using dnView.ViewModels;
using dnViewBase;
using dnViewBase.Enums;
using RatingUpdaterWpf;

namespace RatingUpdaterWpf
{
    internal sealed class RatingUpdateViewModel : BaseViewModel
    {
        /// <summary>
        /// This is the target currency for every sum. Bills in other currencies are converted into
        /// it before they are added up.
        /// </summary>
        private string _selecteCurrency = "EUR ";

        private bool _canUpdate = true;
        private ObservableCollection<string> _updateResultInformation;
        private int _dependencyMankey = default;
        /// <summary>
        /// Holds the latest SQL failure from a query method or an update. The loop clears it after
        /// an error the user chose to skip, so the next customer starts without it.
        /// </summary>
        private Exception _internalSqlException = null;
        /// <summary>
        /// This connection is used only for the UPDATE statements. It is null when opening failed,
        /// and then UpdateKundenRating does no work and only reports its duration.
        /// </summary>
        private SqlConnection _internalSqlConnection = null;
        private Db _dbContext = null;

        public DelegateCommand UpdateCommand { get; set; }

        public override void Init(object parameter)
        {
            Window.Id = "KRRU_RATINGUPDATER";
            Window.Title = "Kundenrating aktualisieren";
            Window.IsHeaderVisible = false;
            Window.IsFooterVisible = false;
            Window.IsStatusBarVisible = true;
            Window.IsRightContentVisible = false;
            Window.ViewType = ViewTypeCode.SingeView;
            Window.LayoutSize = LayoutSizeCode.Max;
            Window.IsModeIconVisible = true;
            IsDialog = true;
            ContentView = new RatingUpdateView();
            //for dependency innit with mankey parameter
            DependencyManKey = ParameterService.GetFirstValueFromParamAsInt(parameter);
            // The command awaits the whole run; CanUpdate is false from the start of the run until
            // its end.
            UpdateCommand = new DelegateCommand(async (e) => await UpdateKundenRating());

            // Connection data is looked up from the working directory, so the app must be started
            // from there. Both failures throw; when started through OnStartup, that exception is
            // logged and the app shuts down.
            var workspace = new DirectoryInfo(Directory.GetCurrentDirectory());
            if (workspace.Exists)
            {
                var netSqlConnectionStringBuilder = DsPathDecrypter.GetDataFromdspath(workspace.FullName);
                if (netSqlConnectionStringBuilder != null)
                {
                    // Updates go through this separate connection, not through _dbContext, so the
                    // isolation level set below applies to the context's reads only.
                    _internalSqlConnection = OpenSqlConnection(netSqlConnectionStringBuilder);
                    _dbContext = new Db(netSqlConnectionStringBuilder.ConnectionString, false);
                    _dbContext.Database.CommandTimeout = 300; //300s timeout
                    // Lets the reads proceed without waiting for other writers' locks, at the cost
                    // of possibly seeing uncommitted rows.
                    // Opened here, the connection stays open, so every later read runs at this level.
                    _dbContext.Database.Connection.Open();
                    _dbContext.Database.ExecuteSqlCommand("SET TRANSACTION ISOLATION LEVEL READ UNCOMMITTED;");
                }
                else
                {
                    throw new Exception("Konnte dspath.dbf im mention Ordner nicht finden");
                }
            }
            else
            {
                throw new Exception("Das derzeitige Verzeichniss ist nicht im Mention Verzeichniss!");
            }

            // Computed once here; null when the rating table has no rows.
            RatingMankeys = GetRatingManKeys();
            // A non-zero key means an unattended run: the update starts immediately and the
            // application exits when it finishes.
            if (DependencyManKey != 0)
            {
                Dispatcher.CurrentDispatcher.Invoke(async () =>
                {
                    await UpdateKundenRating();
                    Application.Current.Shutdown();
                });
            }
        }

        public bool CanUpdate
        {
            get => _canUpdate;
            set
            {
                _canUpdate = value;
                OnPropertyChanged(nameof(CanUpdate));
            }
        }

        public IEnumerable<int> RatingMankeys { get; set; }

        public int DependencyManKey
        {
            get => _dependencyMankey;
            set
            {
                _dependencyMankey = value;
                OnPropertyChanged(nameof(DependencyManKey));
            }
        }

        public ObservableCollection<string> UpdateResultInformation
        {
            get => _updateResultInformation;
            set
            {
                _updateResultInformation = value;
                OnPropertyChanged(nameof(UpdateResultInformation));
            }
        }

        /// <summary>
        /// Runs one full update and replaces the result list first, so each run shows only its own
        /// lines. Each loading stage ends the run when _internalSqlException is set after it.
        /// Failures for a single customer go to HandleUpdateError instead, which decides whether
        /// the loop carries on with the next customer.
        /// </summary>
        private async Task UpdateKundenRating()
        {
            CanUpdate = false;
            var updateWatch = new Stopwatch();
            updateWatch.Start();
            UpdateResultInformation = new ObservableCollection<string>();
            if (_internalSqlConnection != null)
            {
                bool canContinue = true;
                //no mankey selected question user to continue
                if (_dependencyMankey == default)
                {
                    Dialog.Question = "Kein Mandant ausgewählt!" + Environment.NewLine + "Unabhängig updaten?";
                    // Only an explicit true continues; false or null ends the run with just the
                    // duration line.
                    canContinue = DialogResult == true;
                }
                if (canContinue)
                {
                    var customerRatings = GetCustomerRatings();
                    if (_internalSqlException != null)
                    {
                        App.SaveError(_internalSqlException);
                        canContinue = false;
                    }
                    //get rating table as customer rows
                    if (canContinue && customerRatings != null)
                    {
                        // An empty rating table for the key ends the run with a message, since no
                        // band could match.
                        canContinue = customerRatings.Count() != 0;
                        if (canContinue)
                        {
                            var watch = new Stopwatch();
                            //get all customers
                            UpdateResultInformation.Add("Kundentabelle bekommen...");
                            watch.Start();
                            var customerNrs = GetCustomerNrs();
                            watch.Stop();
                            UpdateResultInformation.Add(GetFormattedDuration(watch));
                            if (_internalSqlException != null)
                            {
                                App.SaveError(_internalSqlException);
                                canContinue = false;
                            }
                            //if get all customers successfull, itterate and replace
                            if (canContinue)
                            {
                                // CurrentValue is set before the counter increments, so the bar
                                // shows 0 for the first customer and one less than the maximum for
                                // the last.
                                Progress.MaximumValue = customerNrs.Count();
                                Progress.IsBusy = true;
                                int counter = 0;
                                int totalUpdateCounter = 0;
                                foreach (var customerNr in customerNrs)
                                {
                                    Progress.CurrentValue = counter++;
                                    UpdateResultInformation.Add("Rechnungen für Kunden " + customerNr + " bekommen...");
                                    watch.Restart();
                                    //get all nessecary rows as billInformation
                                    var rechnungen = GetBills(customerNr);
                                    watch.Stop();
                                    //add resulted duration to log
                                    UpdateResultInformation.Add(GetFormattedDuration(watch) + " für " + rechnungen?.Count() + " Rechnungen");
                                    // A failed bill query is handled like a failed update: either
                                    // this customer is skipped or the whole run stops, as
                                    // HandleUpdateError decides.
                                    if (_internalSqlException == null)
                                    {
                                        // The rating is computed and written in one step. The same
                                        // stopwatch times both, and each step restarts it.
                                        UpdateResultInformation.Add(await SetNewRatingInCustomerTable(customerNr, GetNewRatingName(rechnungen, customerRatings, watch), watch));
                                        if (_internalSqlException != null)
                                        {
                                            canContinue = HandleUpdateError(_internalSqlException, customerNr);
                                            if (!canContinue) break;
                                            _internalSqlException = null;
                                        }
                                        else
                                        {
                                            // Counts every customer whose UPDATE raised no
                                            // SqlException. This includes customers whose rating
                                            // was set to the empty string because no band matched.
                                            totalUpdateCounter++;
                                        }
                                    }
                                    else
                                    {
                                        canContinue = HandleUpdateError(_internalSqlException, customerNr);
                                        if (!canContinue) break;
                                        _internalSqlException = null;
                                    }
                                }
                                if (totalUpdateCounter == 0)
                                {
                                    UpdateResultInformation.Add("Keine Datensätze wurden aktualisiert");
                                }
                                else
                                {
                                    UpdateResultInformation.Add("Kundentabelle geändert, " + totalUpdateCounter + " erfolgreiche Änderungen wurden mit " + _selecteCurrency + " kalkuliert");
                                }
                                Console.WriteLine("Update erfolgreich... (" + totalUpdateCounter + " erfolgreiche Änderungen)");
                                Progress.IsBusy = false;
                            }
                        }
                        else
                        {
                            UpdateResultInformation.Add("Keine Daten in der Rating Tabelle für den Mandanten " + _dependencyMankey + " gefunden");
                        }
                    }
                    // Shows the error that stopped the run. An error the user chose to skip was
                    // already cleared and does not appear here.
                    if (!canContinue && _internalSqlException != null)
                    {
                        Dialog.Message = _internalSqlException.Message;
                        UpdateResultInformation.Add(_internalSqlException.Message);
                    }
                }
            }
            updateWatch.Stop();
            UpdateResultInformation.Add("Update-Dauer: " + GetFormattedDuration(updateWatch));
            // The log file is written only when the user setting LogUpdates is true; its default
            // is false.
            if (RatingUpdate.Properties.Settings.Default.LogUpdates)
            {
                UpdateLogFile();
            }
            CanUpdate = true;
        }


        /// <summary>
        /// Returns an open connection, or null after passing an SqlException to Logger. A
        /// connection that failed to open is disposed before null is returned.
        /// </summary>
        private SqlConnection OpenSqlConnection(SqlConnectionStringBuilder connBuilder)
        {
            var conn = new SqlConnection(connBuilder.ConnectionString);
            try
            {
                conn.Open();
            }
            catch (SqlException ex)
            {
                Logger<RatingUpdateViewModel>.Error(ex);
            }
            if (conn.State == ConnectionState.Open)
            {
                return conn;
            }
            else
            {
                conn.Dispose();
                return null;
            }
        }

        /// <summary>
        /// Returns what a bill contributes to a band of the given type, in _selecteCurrency. When
        /// the bill's currency differs, the net price is converted first, using the bill's date
        /// (DateTime's default when it has none), rate and unit. The type then chooses what is
        /// subtracted: with net 100, EkPreis 60 and EkPreis2 70, Ordinary gives 100, Einkauf gives
        /// 40 and Netto gives 30. Any other type throws ArgumentOutOfRangeException, which
        /// UpdateKundenRating does not catch.
        /// </summary>
        private decimal GetSellingPrice(BillInformation bill, RatingTyp ratingType)
        {
            decimal preis;
            if (!bill.Waehrung.EqualsUpperTrimmed(_selecteCurrency))
            {
                preis = Bf.BetragMitKursUmrechnen(bill.NettoPreis, bill.Waehrung, _selecteCurrency, bill.Datum.GetValueOrDefault(), bill.Kurs, bill.Einheit);
            }
            else
            {
                preis = bill.NettoPreis;
            }
            switch (ratingType)
            {
                case RatingTyp.Ordinary: //Ordinary
                    return preis;
                case RatingTyp.Einkauf: //EK1
                    return preis - bill.EkPreis;
                case RatingTyp.Netto: //EK2
                    return preis - bill.EkPreis2;
                default:
                    throw new ArgumentOutOfRangeException(nameof(ratingType));
            }
        }

        //get customernrs, if user smth like 100 has more than 1 selective-appelation customers we need to take unique nr
        private IEnumerable<int> GetCustomerNrs()
        {
            IQueryable<Kunde> kundenQuary;
            kundenQuary = _dbContext.Kunden;
            // With a key of 0 every customer is included; otherwise only the customers with that
            // key.
            if (DependencyManKey != 0)
            {
                kundenQuary = kundenQuary.Where(x => x.MandantenNr == DependencyManKey);
            }
            var customerNrs = kundenQuary.Select(x => x.KundenNr).Distinct();
            List<int> itemList = null;
            try
            {
                // ToList runs the query here, so a database error is raised inside this try. On
                // failure the method returns null and leaves the error in _internalSqlException.
                itemList = customerNrs.ToList();
            }
            catch (System.Data.Entity.Core.EntityCommandExecutionException ex)
            {
                _internalSqlException = ex;
            }
            return itemList;
        }

        private IEnumerable<int> GetRatingManKeys()
        {
            IEnumerable<int> itemList = null;
            if (_dbContext != null)
            {
                // Gives the distinct keys found in the rating table. The method returns null when
                // there are none or when no context exists, so a caller never receives an empty
                // list.
                itemList = _dbContext.KundenRatings.Select(rating => rating.MandantenNr).Distinct().ToList();
            }
            return itemList != null && itemList.Count() > 0 ? itemList : null;
        }

        private IEnumerable<KundenRating> GetCustomerRatings()
        {
            IQueryable<KundenRating> kundenRatingQuary;
            kundenRatingQuary = _dbContext.KundenRatings;
            if (DependencyManKey != 0)
            {
                kundenRatingQuary = kundenRatingQuary.Where(rating => rating.MandantenNr == DependencyManKey);
            }
            // Sorted by EndWert so that GetNewRatingName tries the bands from the lowest upper
            // bound upward and takes the first one that fits.
            kundenRatingQuary = kundenRatingQuary.OrderBy(rating => rating.EndWert);
            List<KundenRating> itemList = null;
            try
            {
                itemList = kundenRatingQuary.ToList();
            }
            catch (System.Data.Entity.Core.EntityCommandExecutionException ex)
            {
                _internalSqlException = ex;
            }
            return itemList;
        }

        /// <summary>
        /// Holds only the columns the rating needs. They are projected in the query, so the
        /// database returns no other fields of a bill.
        /// </summary>
        public class BillInformation
        {
            public decimal NettoPreis { get; set; }

            public string Waehrung { get; set; }

            public DateTime? Datum { get; set; }

            public decimal EkPreis { get; set; }

            public decimal EkPreis2 { get; set; }

            public decimal Einheit { get; set; }

            public decimal Kurs { get; set; }

            public override string ToString()
            {
                return "VkPreis:"+  NettoPreis + " Waeh:" + Waehrung + " Kurs:" + Kurs;
            }
        }

        private IEnumerable<BillInformation> GetBills(int customerNr)
        {
            // A bill counts when all of these hold: it belongs to the customer and to
            // _dependencyMankey, BearbeiterStorno is 0, BelegTyp is F, G, M or N, and GarantieKz
            // is neither G nor U.
            var rechnungen = _dbContext.Rechnungen
                .Where(bill => bill.KundenNr == customerNr && 
                bill.BearbeiterStorno == 0 && 
                bill.MandantenNr == _dependencyMankey &&
                new string[] { "F", "G", "M", "N" }.Contains(bill.BelegTyp) && 
                !new string[] { "G", "U" }.Contains(bill.GarantieKz))
                .Select(re => new BillInformation // nessecary keywords 
                {
                    NettoPreis = re.NettoPreis,
                    Waehrung = re.Waehrung,
                    Datum = re.Datum,
                    EkPreis = re.EkPreis,
                    EkPreis2 = re.EkPreis2,
                    Kurs = re.Kurs,
                    Einheit = re.Einheit,
                });

            List<BillInformation> itemList = null;
            try
            {
                itemList = rechnungen.ToList();
            }
            catch (System.Data.Entity.Core.EntityCommandExecutionException ex)
            {
                _internalSqlException = ex;
            }
            return itemList;
        }

        /// <summary>
        /// Tries each band in order. For each band it sums GetSellingPrice over the bills, using
        /// that band's type and period, and the first band with StartWert ≤ sum ≤ EndWert supplies
        /// the name. Example: bands A 0–1000 and B 1000–5000, both Ordinary with period 0, and
        /// bills of 700 and 500; the sum of 1200 misses A and falls in B, so B is returned. When no
        /// band fits, the result is the empty string.
        /// </summary>
        private string GetNewRatingName(IEnumerable<BillInformation> rechnungen, IEnumerable<KundenRating> ratingTable, Stopwatch watch)
        {
            string newRating = string.Empty;
            watch.Restart();
            foreach (var rating in ratingTable)
            {
                decimal customerPrice = 0;
                foreach (var bill in rechnungen)
                {
                    // A period of 0 counts every bill; otherwise only bills dated on or after
                    // today minus that many days count. When a period is set, a bill with no date
                    // fails the comparison and is skipped.
                    if (rating.ZeitraumTage != 0)
                    {
                        if (!(bill.Datum >= DateTime.Now.Date.AddDays(-rating.ZeitraumTage))) continue;
                    }
                    customerPrice += GetSellingPrice(bill, rating.TypeAppelation);
                }
                if (rating.StartWert <= customerPrice && rating.EndWert >= customerPrice)
                {
                    newRating = rating.RatingName;
                    watch.Stop();
                    UpdateResultInformation.Add(rating.TypeAppelation + ": " + customerPrice + "€ (Dauer " + GetFormattedDuration(watch) + ")");
                    break;
                }
            }
            if (string.IsNullOrWhiteSpace(newRating))
            {
                watch.Stop();
                UpdateResultInformation.Add("Kein passendes Rating gefunden (Dauer: " + GetFormattedDuration(watch) + ")");
            }
            return newRating;
        }

        /// <summary>
        /// Writes one customer's rating under the current key with a parameterized UPDATE; a null
        /// rating becomes the empty string. A SqlException is stored rather than thrown, and the
        /// returned line reports the new rating or the error, with the duration in both cases. The
        /// result text is chosen by testing _internalSqlException, so that field is expected to be
        /// null on entry.
        /// </summary>
        private async Task<string> SetNewRatingInCustomerTable(int kundenNr, string rating, Stopwatch watch)
        {
            var sqlUpdateStatement = "UPDATE kunden SET kdrating = @rating WHERE kdnummer = @kundenNr AND kdmankey = @manKey";
            try
            {
                watch.Restart();
                using (var cmd = new SqlCommand(sqlUpdateStatement, _internalSqlConnection))
                {
                    cmd.Parameters.AddWithValue("@rating", rating ?? string.Empty);
                    cmd.Parameters.AddWithValue("@kundenNr", kundenNr);
                    cmd.Parameters.AddWithValue("@manKey", DependencyManKey);
                    await cmd.ExecuteNonQueryAsync();
                    watch.Stop();
                }
            }
            catch (SqlException ex)
            {
                _internalSqlException = ex;
                watch.Stop();
            }
            return _internalSqlException == null ? "KD " + kundenNr + ": Neues Rating: '" + rating + "' (Dauer: " + GetFormattedDuration(watch) + ")" : "KD " + kundenNr + ": Fehler! (Dauer: " + GetFormattedDuration(watch) + ") =>" + Environment.NewLine + " " + _internalSqlException.Message;
        }

        /// <summary>
        /// In interactive use the error is logged, and the run goes on with the remaining customers
        /// only on an explicit yes. When started with an argument there is no one to ask, so the
        /// message goes to the console and the exception is rethrown, which ends the run.
        /// </summary>
        private bool HandleUpdateError(Exception ex, int customerNr)
        {
            if (!App.HasAppParameter)
            {
                App.SaveError(ex);
                Dialog.Question = $"Kunde {customerNr} hat Fehler: " + Environment.NewLine + ex.Message + Environment.NewLine + "Trotzdem mit den anderen Kunden weiterverfahren?";
                return DialogResult == true;
            }
            else
            {
                Console.WriteLine(ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Overwrites ratingUpdater.log in the current directory with a header line and this run's
        /// result lines. The two lines added after the write, and any write error, appear only in
        /// the window, not in the file.
        /// </summary>
        private void UpdateLogFile()
        {
            try
            {
                string last_update_string = $"Last Update: {DateTime.Now.ToString()} | Workspace: {Environment.UserDomainName + "\\" + Environment.UserName}";
                last_update_string += DependencyManKey != 0 ? " | ManKey: " + DependencyManKey : "";
                last_update_string += "\n";

                string ratingUpdaterLogPath = Path.Combine(Directory.GetCurrentDirectory(), "ratingUpdater.log");
                File.WriteAllText(ratingUpdaterLogPath, last_update_string + string.Join("\n", UpdateResultInformation));
                UpdateResultInformation.Add("Logdatei gespeichert!");
                UpdateResultInformation.Add(ratingUpdaterLogPath);
            }
            catch (Exception ex)
            {
                UpdateResultInformation.Add("Fehler beim Speichern der Logdatei:");
                UpdateResultInformation.Add(ex.Message);
            }
        }

        /// <summary>
        /// Formats elapsed time as hours:minutes:seconds:milliseconds; for example, 83.25 s gives
        /// 00:01:23:250.
        /// </summary>
        private static string GetFormattedDuration(Stopwatch watch)
        {
            try
            {
                var ts = watch.Elapsed;
                return string.Format("{0:00}:{1:00}:{2:00}:{3:000}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds);
            }
            catch (Exception)
            {
                return " {TIME ERROR} ";
            }
        }
    }
}
