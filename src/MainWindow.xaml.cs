/*
 * Lets the user pick a WCAG standard and enter one URL, then runs an accessibility scan and an
 * HTML report for it from the click handler. The combo box handler stores the chosen guideline in
 * wcag_value, and submit_Click reads that field when it writes a JSON config. The handler then
 * writes and runs two batch files in turn. It waits for the scan to exit before writing the
 * reporter step, so both steps share one timestamped file name. The progress text is set at each
 * stage.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Diagnostics;
using System.IO;



namespace Demo_AT
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
      /// <summary>
      /// Filled in the constructor and bound as the combo box's item source, so list order is
      /// dropdown order.
      /// </summary>
      public List<WCAG> mywcag = new List<WCAG>();
      /// <summary>
      /// Last chosen guideline string; submit_Click copies it into the config's "standard" field.
      /// </summary>
      public string wcag_value = "";


   
        public MainWindow()
        {
            InitializeComponent();
            mywcag.Add(new WCAG { wcag_guideline = "WCAG2A"});
            mywcag.Add(new WCAG { wcag_guideline = "WCAG2AA"});
            mywcag.Add(new WCAG { wcag_guideline = "WCAG2AAA"});
            mywcag.Add(new WCAG { wcag_guideline = "WCAG21"});
            this.progress.Text = "Progress messages here...";

            // Set after the four entries are added, so the dropdown shows all of them from the
            // start.
            wcagcbbox.ItemsSource = mywcag;
        }

        private void wcagcbbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var cmb = sender as ComboBox;
            // The container is null while the dropdown has not yet generated its items (a choice
            // made with the keyboard before it first opens), so the value is then read from the item.
            ComboBoxItem item = cmb.ItemContainerGenerator.ContainerFromItem(cmb.SelectedItem) as ComboBoxItem;
            if (item == null)
            {
                // Falls back to the bound WCAG object, which holds the same string the item
                // displays.
                if (cmb.SelectedItem is WCAG selected)
                {
                    this.wcag_value = selected.wcag_guideline;
                    this.progress.Text = "WCAG selected...";
                }
                return;
            }
            // Needs the item's visual tree to hold a TextBlock named wcagitem; otherwise itemText
            // is null at the next line.
            var itemText = FindVisualChildByName<TextBlock>(item, "wcagitem");
            this.wcag_value = itemText.Text;
            this.progress.Text = "WCAG selected...";
        }

        /// <summary>
        /// Depth-first pre-order search: each child's name is checked before descending into it, so
        /// the first match in document order wins. A name match of the wrong type returns null at
        /// once and ends the search. No match anywhere returns null.
        /// </summary>
        private static T FindVisualChildByName<T>(DependencyObject parent, string name) where T : DependencyObject
        {
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                string controlName = child.GetValue(Control.NameProperty) as string;
                if (controlName == name)
                {
                    return child as T;
                }
                else
                {
                    var result = FindVisualChildByName<T>(child, name);
                    if (result != null)
                        return result;
                }
            }
            return null;
        }

        private void submit_Click(object sender, RoutedEventArgs e)
        {
            this.progress.Text = "Accessibility Process started...";
            // Fields are not zero-padded, so day 5, hour 9 and minute 7 appear as 5, 9 and 7 in
            // the timestamp.
            DateTime dt = DateTime.Now;
            string day = dt.Day.ToString();
            string month = dt.Month.ToString();
            string year = dt.Year.ToString();
            string hour = dt.Hour.ToString();
            string minute = dt.Minute.ToString();
            string second = dt.Second.ToString();
            // Second resolution, so submits in the same minute get their own results file and report folder.
            string timestamp = "_" + day + "_" + month + "_" + year + "_" + hour + "_" + minute + "_" + second;
            string cfg_content = "";
            // With WCAG2AA chosen this gives {"defaults": {"hideElements":
            // "#carbonads","standard":"WCAG2AA"},"urls": ["<url text>"]}. Exactly one URL is
            // listed.
            cfg_content = @"{""defaults"": {""hideElements"": ""#carbonads"",""standard"":""" + this.wcag_value
                + @"""},""urls"": [""" + url.Text + @"""]}";
            // Relative path, so each submit overwrites test.pa11yci in the current directory.
            StreamWriter fswriter = new StreamWriter("test.pa11yci");
            fswriter.WriteLine(cfg_content);
            fswriter.Close();

            //Launch batch file
            string batchFile = ".\\vspally.bat";
            StreamWriter swriter = new StreamWriter("vspally.bat");

            string bat_content = "";
            // The -j output is redirected into results plus the timestamp plus .json, which the
            // reporter step reads later.
            bat_content = @"pa11y-ci  --config .\test.pa11yci  -j  > results" + timestamp + ".json";
            swriter.WriteLine(bat_content);
            swriter.Close();
            if (File.Exists(batchFile))
            {

                this.progress.Text = "Accessibility Process started...";
                Process process = new Process();
                process.StartInfo.CreateNoWindow = true;
                // UseShellExecute must be false for CreateNoWindow to take effect, so no console
                // appears.
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.FileName = batchFile;            
                process.EnableRaisingEvents = true;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                process.Start();

                // Polls every 10 ms; Refresh updates the cached process state before HasExited is
                // read.
                bool processing = true;
                while (processing)
                {
                    this.progress.Text = "Accessibility Process started...";
                    process.Refresh();
                    System.Threading.Thread.Sleep(10);
                    if (process.HasExited)
                    {
                        processing = false;
                        this.progress.Text = "Report generation in progress...";
                        // Written only after the scan has exited, so its results JSON is complete.
                        // The HTML goes to a results_html folder named with the same timestamp.
                        string batchFile2 = ".\\vspallyr.bat";
                        StreamWriter swriter2 = new StreamWriter("vspallyr.bat");
                        string bat_content2 = "";
                        bat_content2 = @"pa11y-ci-reporter-html  -s  .\results" + timestamp + ".json -d .\results_html" + timestamp;
                        swriter2.WriteLine(bat_content2);
                        swriter2.Close();
                        if (File.Exists(batchFile2))
                        {

                            Process process2 = new Process();
                            process2.StartInfo.CreateNoWindow = true;
                            process2.StartInfo.UseShellExecute = false;
                            process2.StartInfo.FileName = batchFile2;
                            process2.EnableRaisingEvents = true;
                            process2.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                            process2.Start();
                            bool processing2 = true;
                            while (processing2)
                            {
                                process2.Refresh();
                                System.Threading.Thread.Sleep(10);
                                if (process2.HasExited)
                                {
                                    processing2 = false;
                                    // A failed scan leaves no JSON for the reporter, so its exit code tells both.
                                    this.progress.Text = process2.ExitCode == 0 ? "Reports generated" : "Report generation failed";
                                }
                            }
                            // Disposed only after the reporter has exited and its exit code has
                            // been read.
                            process2.Dispose();
                        }
                    }
                }
                // Released after the loop, so the scan process has already exited.
                process.Dispose();
            }
        }

        /// <summary>
        /// Clears only the URL; wcag_value and the dropdown choice stay as they were.
        /// </summary>
        private void clear_Click(object sender, RoutedEventArgs e)
        {
            this.url.Text = "";
        }
    }

    /// <summary>
    /// Item type for the combo box; its one string is both shown and written to the config.
    /// </summary>
    public class WCAG
    {
        public string wcag_guideline { get; set; }
    }
}
