/*
 * Shows the contents of a scanned QR payload held in ScannedValue, read either as XML with a
 * single TransactionData element or as one semicolon-delimited CSV record, depending on
 * DataFormat. Each time the page appears, OnAppearing calls LoadData, which works out the document
 * kind, stores it in Certificate and hands off to one loader. That loader fills the page's labels
 * and converts dates through FormatDateFields and GetDateInFormat. The CENOMAR and CENODEATH
 * loaders first build a DocumentType in FetchCenomarCenoDeathDetails, which reads Certificate, so
 * LoadData must have set it first; they then append matching-record labels through
 * LoadMatchingRecords, at most once per page instance. Failures inside a loader end in
 * DisplayScannerError instead of propagating.
 */
using CsvHelper.Configuration;
using CsvHelper;
using System;
using System.Xml.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace FenneDor
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CertificateDetails : ContentPage
    {
        /// <summary>
        /// Set once matching-record labels have been appended. OnAppearing reruns the whole load
        /// each time the page is shown, and this flag keeps LoadMatchingRecords from adding a
        /// second copy of those labels.
        /// </summary>
        private bool HasAddedMatchingRecords = false;
        /// <summary>
        /// Set to true at the end of every LoadData run, whether the load succeeded or ended in the
        /// error alert.
        /// </summary>
        private bool HasUILoaded = false;
        /// <summary>
        /// Defaults to XML; the CSV branches in LoadData and FetchCenomarCenoDeathDetails are taken
        /// only when DataFormatCSV is set before the page appears.
        /// </summary>
        private DataParsingFormat _dataFormat = DataParsingFormat.DataFormatXml;
        public DataParsingFormat DataFormat
        {
            get { return _dataFormat; }
            set { _dataFormat = value; }
        }
        /// <summary>
        /// Used both as the format argument passed by FormatDateFields and as the pattern
        /// GetDateInFormat looks for, so every date it manages to parse is rewritten month first.
        /// </summary>
        private string _requiredDateFormat = "MM/dd/yyyy";

        /// <summary>
        /// Raw QR text. Each loader parses it again rather than sharing one parse, so it must stay
        /// unchanged while the page is loading.
        /// </summary>
        public string ScannedValue { get; set; }
        /// <summary>
        /// Holds the document kind chosen by LoadData: the raw RequestType attribute for XML, or
        /// "CENOMAR", "CENODEATH" or null for CSV. FetchCenomarCenoDeathDetails reads it to pick
        /// its Result.
        /// </summary>
        public string Certificate { get; set; }
        public CertificateDetails()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Picks a loader from dt.Result and runs it. If no rule matches, dt.Result stays unset, no
        /// switch case matches, and the page is shown with only its markup defaults.
        /// </summary>
        void LoadData()
        {
            try
            {
                DocumentType dt = new DocumentType();
                // The CSV branch only recognises advisory CENOMAR and CENODEATH records; birth,
                // marriage and death kinds are reached only through XML.
                if (DataFormat == DataParsingFormat.DataFormatCSV)
                {
                    // Semicolon-separated with no header row. The bad-data and missing-field
                    // handlers are cleared so odd or short records are read without those
                    // callbacks throwing. Invariant culture keeps parsing independent of the
                    // device's settings.
                    var config = new CsvHelper.Configuration.Configuration
                    {
                        Delimiter = ";",
                        Encoding = Encoding.UTF8,
                        HasHeaderRecord = false,
                        IgnoreBlankLines = true,
                        BadDataFound = null,
                        MissingFieldFound = null,
                        CultureInfo = System.Globalization.CultureInfo.InvariantCulture
                    };
                    QRCsvModel model;
                    using (var reader = new StringReader(ScannedValue))
                    using (var csv = new CsvReader(reader, config))
                    {
                        // Only the first record of the payload is read; any further lines are
                        // ignored.
                        csv.Read();
                        model = csv.GetRecord<QRCsvModel>();
                    }
                    // A record whose Result lacks "ADVISORY", or whose RequestType names neither
                    // kind, leaves dt.Result null; Certificate then becomes null and nothing is
                    // loaded. A null Result or RequestType throws here and lands in the catch
                    // below.
                    if (model.Result.Contains("ADVISORY"))
                    {
                        if (model.RequestType.Contains("CENOMAR"))
                        {
                            dt.Result = "CENOMAR";
                        }
                        else if (model.RequestType.Contains("CENODEATH"))
                        {
                            dt.Result = "CENODEATH";
                        }
                    }
                    Certificate = dt.Result;
                }
                else
                {
                    // A parse error, zero or several TransactionData elements (Single), or a
                    // missing RequestType attribute all throw and go to the catch below.
                    XDocument xmldata = XDocument.Parse(ScannedValue);
                    Certificate = xmldata.Descendants("TransactionData").Single().Attribute("RequestType").Value;
                    // The order of these tests matters. "CENODEATH" itself contains "DEATH", so
                    // the exact CENODEATH comparison must come before the DEATH test. A value
                    // containing BIRTH together with another word is treated as BIRTH because
                    // BIRTH is tested first. A value such as "CENODEATH-X" fails the exact match
                    // and falls through to DEATH.
                    if (Certificate.Contains("BIRTH"))
                    {
                        dt.Result = "BIRTH";
                    }
                    else if (Certificate.Contains("MARRIAGE"))
                    {
                        dt.Result = "MARRIAGE";
                    }
                    else if (Certificate.Contains("CENOMAR"))
                    {
                        dt.Result = "CENOMAR";
                    }
                    else if (Certificate == "CENODEATH")
                    {
                        dt.Result = "CENODEATH";
                    }
                    else if (Certificate.Contains("DEATH"))
                    {
                        dt.Result = "DEATH";
                    }
                }
                // Each loader has its own try/catch, so a failure inside a loader shows the error
                // alert there and never reaches the catch of this method.
                switch (dt.Result)
                {
                    case "BIRTH":
                        LoadBirthData(Certificate);
                        break;
                    case "MARRIAGE":
                        LoadMarriageData(Certificate);
                        break;
                    case "DEATH":
                        LoadDeathsData(Certificate);
                        break;
                    case "CENOMAR":
                        LoadCenomarData(Certificate);
                        break;
                    case "CENODEATH":
                        LoadCenodeathData(Certificate);
                        break;
                }
            }
            catch (Exception)
            {
                // Reached only for parse or lookup failures before dispatch. The page is still
                // made visible afterwards, showing whatever it already held.
                DisplayScannerError();
            }
            HasUILoaded = true;
            MainStackLayout.IsVisible = true;
        }

        /// <summary>
        /// Fills the page for a birth record straight from the XML, reading every attribute through
        /// Single() on TransactionData. A missing attribute throws a NullReferenceException on
        /// .Value and ends in the error alert rather than leaving a blank field. The
        /// certificateType argument is not read.
        /// </summary>
        void LoadBirthData(string certificateType)
        {
            try
            {
                DocumentType dt = new DocumentType();
                XDocument xmldata = XDocument.Parse(ScannedValue);
                TxtOwnerWife.Text = xmldata.Descendants("TransactionData").Single().Attribute("MothersName").Value;
                TxtOwnerName.Text = xmldata.Descendants("TransactionData").Single().Attribute("FathersName").Value;
                dt.DateOfBirth = xmldata.Descendants("TransactionData").Single().Attribute("DateOfBirth").Value;
                string origtransaction = xmldata.Descendants("TransactionData").Single().Attribute("OriginalTransactionNumber").Value;
                // The original transaction number row stays hidden unless the attribute is
                // non-empty; an empty attribute leaves it at its markup default.
                if (origtransaction != "")
                {
                    LblOrigTransactionNo.Text = "Original Transaction Number";
                    TxtOrigTransactionNo.Text = origtransaction;
                    LblOrigTransactionNo.IsVisible = true;
                    TxtOrigTransactionNo.IsVisible = true;
                }
                string placeOfBirth = xmldata.Descendants("TransactionData").Single().Attribute("PlaceOfBirth").Value;
                // EventPlace turns slash-separated place parts into a comma list, so
                // "Town/Province" becomes "Town, Province".
                TxtEventPlace.Text = EventPlace(placeOfBirth);
                TxtCertificateNumber.Text = xmldata.Descendants("TransactionData").Single().Attribute("TransactionNumber").Value;
                dt.TransactionDate = xmldata.Descendants("TransactionData").Single().Attribute("TransactionDate").Value;
                TxtDocOwnerName.Text = xmldata.Descendants("TransactionData").Single().Attribute("DocumentOwnerName").Value;
              
                TxtCrs.Text = xmldata.Descendants("TransactionData").Single().Attribute("CRSCopyNumber").Value;
                TxtOutletCode.Text = xmldata.Descendants("TransactionData").Single().Attribute("OutletCode").Value;
                dt.IssueDate = xmldata.Descendants("TransactionData").Single().Attribute("IssueDate").Value;
                string result = xmldata.Descendants("TransactionData").Single().Attribute("Result").Value;
                LblOwnerName.Text = "Father's Name";
                LblOwnerSubName.Text = "Mother's Name";
                LblEventDate.Text = "Date of Birth";
                LblEventPlace.Text = "Place of Birth";
                LblDocOwnerName.Text = "Document Owner's Name";
                TxtCertificateName.Text = result;
                // The Result attribute decides the title: text containing
                // CertificateType.PositiveCaseValue gives "Birth Certificate", anything else
                // "Negative Certification". Either way, the raw text set just above is replaced.
                if (result.Contains(CertificateType.PositiveCaseValue))
                {
                    TxtCertificateName.Text = "Birth Certificate";
                }
                else
                {
                    TxtCertificateName.Text = "Negative Certification";
                }
                // Converts the raw date strings stored on dt into the Dob, TranDate and IssDate
                // fields read on the next lines. Dates that cannot be parsed are shown as they
                // came.
                FormatDateFields(dt);
                TxtEventDate.Text = dt.Dob;
                TxtTransDate.Text = dt.TranDate;
                TxtIssueDate.Text = dt.IssDate;
            }
            catch (Exception)
            {
                DisplayScannerError();
            }
        }
        /// <summary>
        /// Normalises a date string to zero-padded month/day/year when format contains
        /// "MM/dd/yyyy"; otherwise, or on any parse failure, it returns the trimmed input. Null,
        /// empty or whitespace input gives an empty string.
        /// </summary>
        public string GetDateInFormat(string dateText, string format)
        {
            string textDate = string.Empty;
            if (string.IsNullOrEmpty(dateText) || string.IsNullOrWhiteSpace(dateText))
            {
                return (textDate);
            }
            dateText = dateText.Trim();
            // A value of exactly ten characters goes on to parsing only when it splits on "/" or
            // "-" into three parts whose first part has four characters, i.e. year first. A value
            // shaped dd/MM/yyyy has a two-character first part and is returned unchanged, while
            // yyyy-MM-dd is parsed. Shorter and longer strings skip this check entirely.
            if (dateText.Length <= 10)
            {
                if (dateText.Length == 10)
                {
                    string[] dateDetails = dateText.Split(new string[] { "/", "-" }, StringSplitOptions.None);
                    if (dateDetails.Length != 3 || dateDetails[0].Length != 4)
                    {
                        return (dateText);
                    }
                }
            }
            DateTime? myTime = null;
            try
            {
                // Convert.ToDateTime parses with the current culture's rules; any failure returns
                // the trimmed text as is.
                myTime = Convert.ToDateTime(dateText);
            }
            catch
            {
                return (dateText);
            }
            // The result is built by hand rather than with a format string. Day 3 of month 7 gives
            // "07/03/" followed by the year, and the year is not padded, so year 987 appears as
            // "987".
            if (format.Trim().Contains(_requiredDateFormat))
            {
                int day = myTime.Value.Day;
                int month = myTime.Value.Month;
                int year = myTime.Value.Year;
                string dayText = (day < 10 ? "0" : "") + day.ToString();
                string monthText = (month < 10 ? "0" : "") + month.ToString();
                string yearText = year.ToString();
                textDate = monthText + "/" + dayText + "/" + yearText;
            }
            else
            {
                textDate = dateText;
            }
            return (textDate);
        }
        /// <summary>
        /// Same pattern as LoadBirthData for a marriage record, but without parents' names: those
        /// rows are hidden, and the event date shown is Dom.
        /// </summary>
        void LoadMarriageData(string certificateType)
        {
            try
            {
                DocumentType dt = new DocumentType();
                XDocument xmldata = XDocument.Parse(ScannedValue);
                dt.DateOfMarriage = xmldata.Descendants("TransactionData").Single().Attribute("DateOfMarriage").Value;
                string placeOfMarriage = xmldata.Descendants("TransactionData").Single().Attribute("PlaceOfMarriage").Value;
                TxtEventPlace.Text = EventPlace(placeOfMarriage);
                TxtCertificateNumber.Text = xmldata.Descendants("TransactionData").Single().Attribute("TransactionNumber").Value;
                dt.TransactionDate = xmldata.Descendants("TransactionData").Single().Attribute("TransactionDate").Value;
                string origtransaction = xmldata.Descendants("TransactionData").Single().Attribute("OriginalTransactionNumber").Value;
                if (origtransaction != "")
                {
                    LblOrigTransactionNo.Text = "Original Transaction Number";
                    TxtOrigTransactionNo.Text = origtransaction;
                    LblOrigTransactionNo.IsVisible = true;
                    TxtOrigTransactionNo.IsVisible = true;
                }
                TxtCrs.Text = xmldata.Descendants("TransactionData").Single().Attribute("CRSCopyNumber").Value;
                TxtDocOwnerName.Text = xmldata.Descendants("TransactionData").Single().Attribute("DocumentOwnerName").Value;
                TxtOutletCode.Text = xmldata.Descendants("TransactionData").Single().Attribute("OutletCode").Value;
                dt.IssueDate = xmldata.Descendants("TransactionData").Single().Attribute("IssueDate").Value;
                string result = xmldata.Descendants("TransactionData").Single().Attribute("Result").Value;
                if (result.Contains(CertificateType.PositiveCaseValue))
                {
                    TxtCertificateName.Text = "Marriage Certificate";
                }
                else
                {
                    TxtCertificateName.Text = "Negative Certification";
                }
                // Nothing in this class sets these four back to visible, so they stay hidden for
                // the life of this page instance.
                TxtOwnerName.IsVisible = false;
                TxtOwnerWife.IsVisible = false;
                LblOwnerName.IsVisible = false;
                LblOwnerSubName.IsVisible = false;
                LblEventDate.Text = "Date of Marriage";
                LblEventPlace.Text = "Place of Marriage";
                LblDocOwnerName.Text = "Document Owner's Name";
                FormatDateFields(dt);
                TxtEventDate.Text = dt.Dom;
                TxtTransDate.Text = dt.TranDate;
                TxtIssueDate.Text = dt.IssDate;
            }
            catch (Exception)
            {
                DisplayScannerError();
            }
        }

        /// <summary>
        /// Death record loader. It mirrors LoadBirthData, using DateOfDeath and PlaceOfDeath and
        /// showing Dod as the event date.
        /// </summary>
        void LoadDeathsData(string certificateType)
        {
            try
            {
                DocumentType dt = new DocumentType();
                XDocument xmldata = XDocument.Parse(ScannedValue);
                TxtOwnerWife.Text = xmldata.Descendants("TransactionData").Single().Attribute("MothersName").Value;
                TxtOwnerName.Text = xmldata.Descendants("TransactionData").Single().Attribute("FathersName").Value;
                dt.DateOfDeath = xmldata.Descendants("TransactionData").Single().Attribute("DateOfDeath").Value;
                string placeOfDeath = xmldata.Descendants("TransactionData").Single().Attribute("PlaceOfDeath").Value;
                TxtEventPlace.Text = EventPlace(placeOfDeath);

                TxtCertificateNumber.Text = xmldata.Descendants("TransactionData").Single().Attribute("TransactionNumber").Value;
                dt.TransactionDate = xmldata.Descendants("TransactionData").Single().Attribute("TransactionDate").Value;
                string origtransaction = xmldata.Descendants("TransactionData").Single().Attribute("OriginalTransactionNumber").Value;
                if (origtransaction != "")
                {
                    LblOrigTransactionNo.Text = "Original Transaction Number";
                    TxtOrigTransactionNo.Text = origtransaction;
                    LblOrigTransactionNo.IsVisible = true;
                    TxtOrigTransactionNo.IsVisible = true;
                }
                TxtCrs.Text = xmldata.Descendants("TransactionData").Single().Attribute("CRSCopyNumber").Value;
                TxtDocOwnerName.Text = xmldata.Descendants("TransactionData").Single().Attribute("DocumentOwnerName").Value;
                TxtOutletCode.Text = xmldata.Descendants("TransactionData").Single().Attribute("OutletCode").Value;
                dt.IssueDate = xmldata.Descendants("TransactionData").Single().Attribute("IssueDate").Value;
                string result = xmldata.Descendants("TransactionData").Single().Attribute("Result").Value;
                LblOwnerName.Text = "Father's Name";
                LblOwnerSubName.Text = "Mother's Name";
                if (result.Contains(CertificateType.PositiveCaseValue))
                {
                    TxtCertificateName.Text = "Death Certificate";
                }
                else
                {
                    TxtCertificateName.Text = "Negative Certification";
                }
                LblEventDate.Text = "Date of Death";
                LblEventPlace.Text = "Place of Death";
                LblDocOwnerName.Text = "Document Owner's Name";
                FormatDateFields(dt);
                TxtEventDate.Text = dt.Dod;
                TxtTransDate.Text = dt.TranDate;
                TxtIssueDate.Text = dt.IssDate;
            }
            catch (Exception)
            {
                DisplayScannerError();
            }
        }
        /// <summary>
        /// Appends the matching-record block to the page's scrolling stack for CENOMAR and
        /// CENODEATH results. Every exception is swallowed silently, including a page layout that
        /// is not a ScrollView around a StackLayout, so on failure the block is simply missing and
        /// no alert appears.
        /// </summary>
        public void LoadMatchingRecords(DocumentType docType)
        {
            try
            {
                // docType.Result is read before the null check below, so a null docType or Result
                // throws here and is swallowed by the catch.
                if (!docType.Result.Contains("CENOMAR") && !docType.Result.Contains("CENODEATH"))
                {
                    return;
                }
                // Prevents a second set of labels when the page reappears and LoadData runs again.
                if (HasAddedMatchingRecords)
                {
                    return;
                }
                if (docType == null || docType.MatchingRecords == null)
                {
                    return;
                }
                if (docType.MatchingRecords.Count <= 0)
                {
                    return;
                }
                // Assumes the page content is a ScrollView holding a StackLayout; new labels are
                // added at the end of that stack, below the fields defined in XAML.
                ScrollView view = Content as ScrollView;
                StackLayout stack = view.Content as StackLayout;
                // A header followed by the MatchingRecordsCount text. FetchCenomarCenoDeathDetails
                // fills that text only for CSV payloads, for example "THREE (3)".
                Label lblMatchingRecordsCount = new Label
                {
                    Style = (Style)Application.Current.Resources["LabelHeaderStyle"],
                    Text = "Most Likely Matches"
                };
                Label TxtMatchingRecordsCount = new Label
                {
                    Style = (Style)Application.Current.Resources["LabelValueStyle"],
                    Text = docType.MatchingRecordsCount
                };
                stack.Children.Add(lblMatchingRecordsCount);
                stack.Children.Add(TxtMatchingRecordsCount);
                // A second header with the same text introduces the list of individual records.
                Label lblMatchingRecord = new Label();
                lblMatchingRecord.Style = (Style)Application.Current.Resources["LabelHeaderStyle"];
                lblMatchingRecord.Text = "Most Likely Matches";
                stack.Children.Add(lblMatchingRecord);
                foreach (MatchingRecord item in docType.MatchingRecords)
                {
                    // One label per record, with the name, date and place joined as "Name / Date /
                    // Place".
                    string resultText = item.Name + " / " + item.Date + " / " + item.Place;
                    Label lblResult = new Label
                    {
                        Style = (Style)Application.Current.Resources["LabelValueStyle"],
                        Text = resultText
                    };
                    stack.Children.Add(lblResult);
                }
                // Set only after all labels were added. An exception part way through leaves it
                // false, so the next appearance adds the block again after the labels already
                // added.
                HasAddedMatchingRecords = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Builds a DocumentType for CENOMAR or CENODEATH, from XML attributes or from the first
        /// CSV record, then formats its dates. Exceptions from parsing, or from a CSV matching
        /// record with too few fields, are not caught here and propagate to the calling loader.
        /// </summary>
        DocumentType FetchCenomarCenoDeathDetails()
        {
            DocumentType dt = new DocumentType();
            if (DataFormat == DataParsingFormat.DataFormatXml)
            {
                XDocument xmldata = XDocument.Parse(ScannedValue);
                dt.HusbandsName = xmldata.Descendants("TransactionData").Single().Attribute("FathersName").Value;
                dt.WifesName = xmldata.Descendants("TransactionData").Single().Attribute("MothersName").Value;
                dt.DateOfBirth = xmldata.Descendants("TransactionData").Single().Attribute("DateOfBirth").Value;
                string placeOfBirth = xmldata.Descendants("TransactionData").Single().Attribute("PlaceOfBirth").Value;
                dt.EventPlace = EventPlace(placeOfBirth);

                dt.TransactionNumber = xmldata.Descendants("TransactionData").Single().Attribute("TransactionNumber").Value;
                dt.TransactionDate = xmldata.Descendants("TransactionData").Single().Attribute("TransactionDate").Value;
                dt.OriginalTransactionNumber = xmldata.Descendants("TransactionData").Single().Attribute("OriginalTransactionNumber").Value;
                // Certificate, set by LoadData, must already hold the kind; any value not
                // containing "CENOMAR" is treated as CENODEATH.
                dt.Result = Certificate.Contains("CENOMAR") ? "CENOMAR" : "CENODEATH";
                dt.DocumentOwnerName = xmldata.Descendants("TransactionData").Single().Attribute("DocumentOwnerName").Value;
                dt.CrsCopyNumber = xmldata.Descendants("TransactionData").Single().Attribute("CRSCopyNumber").Value;
                dt.OutletCode = xmldata.Descendants("TransactionData").Single().Attribute("OutletCode").Value;
                dt.IssueDate = xmldata.Descendants("TransactionData").Single().Attribute("IssueDate").Value;

                var lstRecords = new List<MatchingRecord>();
                try
                {
                    // Single throws when there is no MatchingRecords element or more than one, and
                    // the empty catch then leaves the list empty. Records added before a failing
                    // one, such as a MatchingRecord without a Place attribute, are kept, because
                    // the list is declared outside the try.
                    XElement matchingRecords = xmldata.Descendants("MatchingRecords").Single();
                    if (matchingRecords != null && matchingRecords.HasElements)
                    {
                        foreach (XElement item in matchingRecords.Descendants("MatchingRecord"))
                        {
                            MatchingRecord matchingRecord = new MatchingRecord();
                            var name = item.Attribute("Name").Value;
                            var date = item.Attribute("Date").Value;
                            var place = item.Attribute("Place").Value;
                            matchingRecord.Name = name.Trim();
                            matchingRecord.Date = date.Trim();
                            matchingRecord.Place = place.Trim();
                            lstRecords.Add(matchingRecord);
                        }
                    }
                }
                catch (Exception)
                { }
                // On the XML path MatchingRecordsCount is never set.
                dt.MatchingRecords = lstRecords;
            }
            else
            {
                // Same reader settings as in LoadData.
                var config = new CsvHelper.Configuration.Configuration
                {
                    Delimiter = ";",
                    Encoding = Encoding.UTF8,
                    HasHeaderRecord = false,
                    IgnoreBlankLines = true,
                    BadDataFound = null,
                    MissingFieldFound = null,
                    CultureInfo = System.Globalization.CultureInfo.InvariantCulture
                };
                QRCsvModel model;
                using (var reader = new StringReader(ScannedValue))
                using (var csv = new CsvReader(reader, config))
                {
                    csv.Read();
                    model = csv.GetRecord<QRCsvModel>();
                }
                // A non-advisory record leaves every field unset except the matching records
                // below. LoadData dispatches here only for advisory records, so this branch is the
                // usual CSV path.
                if (model.Result.Contains("ADVISORY"))
                {
                    dt.IsAdvisory = true;
                    dt.Result = Certificate.Contains("CENOMAR") ? "CENOMAR" : "CENODEATH";
                    dt.TransactionNumber = model.TransactionNumber;
                    dt.OriginalTransactionNumber = model.OriginalTransactionNumber;
                    dt.TransactionDate = model.TransactionDate;
                    dt.DocumentOwnerName = model.DocumentOwnerName;
                    dt.CrsCopyNumber = model.CRSCopyNumber;
                    dt.OutletCode = model.OutletCode;
                    dt.WifesName = model.MotherName;
                    dt.HusbandsName = model.FatherName;
                    dt.DateOfBirth = model.DOB;
                    dt.EventPlace = model.PlaceOfBirth;
                    // EventPlace would throw on null, so the CSV place is converted only when it
                    // has text; XML attributes always yield a string.
                    if (!string.IsNullOrEmpty(dt.EventPlace) && !string.IsNullOrWhiteSpace(dt.EventPlace))
                    {
                        dt.EventPlace = EventPlace(dt.EventPlace);
                    }
                    dt.IssueDate = model.IssueDate;
                }
                List<MatchingRecord> lstRecords = new List<MatchingRecord>();
                // Records are separated by '~' and their fields by '`'; for example "A`x`P~B`y`Q"
                // yields two records. A record with fewer than three fields throws
                // IndexOutOfRangeException out of this method, while extra fields are ignored.
                if (!string.IsNullOrEmpty(model.MatchingRecords))
                {
                    string[] matchingRecords = model.MatchingRecords.Split('~');
                    foreach (var matchingRecord in matchingRecords)
                    {
                        MatchingRecord qrMatchingRecord = new MatchingRecord();
                        string[] matchingRecordProperties = matchingRecord.Split('`');
                        string name = matchingRecordProperties[0];
                        string date = matchingRecordProperties[1];
                        string place = matchingRecordProperties[2];
                        qrMatchingRecord.Name = name.Trim();
                        qrMatchingRecord.Date = date.Trim();
                        qrMatchingRecord.Place = place.Trim();
                        lstRecords.Add(qrMatchingRecord);
                    }
                }
                dt.MatchingRecords = lstRecords;
                dt.MatchingRecordsCount = string.Empty;
                if (dt.MatchingRecords.Count > 0)
                {
                    // The count is written in words, upper-cased and followed by the digits, so 12
                    // gives "TWELVE (12)". With no records the text stays empty.
                    dt.MatchingRecordsCount = NumberToWords(dt.MatchingRecords.Count).ToUpper() + " (" + dt.MatchingRecords.Count.ToString() + ")";
                }
            }
            // Runs for both formats, filling the Dob, TranDate and IssDate fields that the loaders
            // display.
            FormatDateFields(dt);
            return dt;
        }

        /// <summary>
        /// Fills each display date from its raw value only when the raw value is non-empty; the
        /// others keep their defaults.
        /// </summary>
        private void FormatDateFields(DocumentType docType)
        {
            if (docType == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(docType.DateOfBirth))
            {
                docType.Dob = GetDateInFormat(docType.DateOfBirth, _requiredDateFormat);
            }
            if (!string.IsNullOrEmpty(docType.DateOfMarriage))
            {
                docType.Dom = GetDateInFormat(docType.DateOfMarriage, _requiredDateFormat);
            }
            if (!string.IsNullOrEmpty(docType.TransactionDate))
            {
                docType.TranDate = GetDateInFormat(docType.TransactionDate, _requiredDateFormat);
            }
            if (!string.IsNullOrEmpty(docType.IssueDate))
            {
                docType.IssDate = GetDateInFormat(docType.IssueDate, _requiredDateFormat);
            }
            if (!string.IsNullOrEmpty(docType.DateOfDeath))
            {
                docType.Dod = GetDateInFormat(docType.DateOfDeath, _requiredDateFormat);
            }
        }

        /// <summary>
        /// Spells out an integer in English, recursing on number / 100 for the hundreds. So 125
        /// gives "one hundred and twenty-five", while 1200 gives "twelve hundred " with a trailing
        /// space, because a zero remainder adds nothing after it.
        /// </summary>
        private static string NumberToWords(int number)
        {
            if (number == 0)
                return "zero";

            // Math.Abs throws OverflowException for int.MinValue; the counts passed in from this
            // class are never negative.
            if (number < 0)
                return "minus " + NumberToWords(Math.Abs(number));
            string words = "";

            if ((number / 100) > 0)
            {
                words += NumberToWords(number / 100) + " hundred ";
                number %= 100;
            }

            // "and " is inserted only when a hundreds part has already been written.
            if (number > 0)
            {
                if (words != "")
                    words += "and ";
                var unitsMap = new[] { "zero", "one", "two", "three", "four", "five", "six", "seven", "eight", "nine", "ten", "eleven", "twelve", "thirteen", "fourteen", "fifteen", "sixteen", "seventeen", "eighteen", "nineteen" };
                var tensMap = new[] { "zero", "ten", "twenty", "thirty", "forty", "fifty", "sixty", "seventy", "eighty", "ninety" };

                // Below twenty the word comes straight from unitsMap. Above that, tens and units
                // are hyphenated, so 47 gives "forty-seven" and 40 gives just "forty".
                if (number < 20)
                    words += unitsMap[number];
                else
                {
                    words += tensMap[number / 10];
                    if ((number % 10) > 0)
                        words += "-" + unitsMap[number % 10];
                }
            }
            return words;
        }

        /// <summary>
        /// Shows a CENOMAR record using birth-style captions, since the fields come from the
        /// parent, birth date and birth place values read by FetchCenomarCenoDeathDetails. Advisory
        /// CSV records get the title "Advisory on Marriages".
        /// </summary>
        void LoadCenomarData(string certificateType)
        {
            try
            {
                DocumentType dt = FetchCenomarCenoDeathDetails();
                TxtOwnerWife.Text = dt.WifesName;
                TxtOwnerName.Text = dt.HusbandsName;
                TxtEventPlace.Text = dt.EventPlace;
                TxtCertificateNumber.Text = dt.TransactionNumber;
                // As in the other loaders, the original transaction row is shown only when the
                // value is not the empty string.
                if (dt.OriginalTransactionNumber != "")
                {
                    LblOrigTransactionNo.Text = "Original Transaction Number";
                    TxtOrigTransactionNo.Text = dt.OriginalTransactionNumber;
                    LblOrigTransactionNo.IsVisible = true;
                    TxtOrigTransactionNo.IsVisible = true;
                }
                TxtDocOwnerName.Text = dt.DocumentOwnerName;
                TxtCrs.Text = dt.CrsCopyNumber;
                TxtOutletCode.Text = dt.OutletCode;
                LblOwnerName.Text = "Father's Name";
                LblOwnerSubName.Text = "Mother's Name";
                LblEventDate.Text = "Date of Birth";
                LblEventPlace.Text = "Place of Birth";
                LblDocOwnerName.Text = "Document Owner's Name";
                TxtCertificateName.Text = dt.IsAdvisory ? "Advisory on Marriages" : "CENOMAR";
                TxtEventDate.Text = dt.Dob;
                TxtTransDate.Text = dt.TranDate;
                TxtIssueDate.Text = dt.IssDate;
                // Called last, so the matching-record labels follow the filled fixed fields. Its
                // own catch swallows failures, so none of them reach the catch here.
                LoadMatchingRecords(dt);
            }
            catch (Exception)
            {
                DisplayScannerError();
            }
        }

        /// <summary>
        /// Same as LoadCenomarData apart from the title, which reads "Advisory on Deaths" for
        /// advisory CSV records and "CENODEATH" otherwise.
        /// </summary>
        void LoadCenodeathData(string certificateType)
        {
            try
            {
                DocumentType dt = FetchCenomarCenoDeathDetails();
                TxtOwnerWife.Text = dt.WifesName;
                TxtOwnerName.Text = dt.HusbandsName;
                TxtEventPlace.Text = dt.EventPlace;
                TxtCertificateNumber.Text = dt.TransactionNumber;
                if (dt.OriginalTransactionNumber != "")
                {
                    LblOrigTransactionNo.Text = "Original Transaction Number";
                    TxtOrigTransactionNo.Text = dt.OriginalTransactionNumber;
                    LblOrigTransactionNo.IsVisible = true;
                    TxtOrigTransactionNo.IsVisible = true;
                }
                TxtDocOwnerName.Text = dt.DocumentOwnerName;
                TxtCrs.Text = dt.CrsCopyNumber;
                TxtOutletCode.Text = dt.OutletCode;
                LblOwnerName.Text = "Father's Name";
                LblOwnerSubName.Text = "Mother's Name";
                LblEventDate.Text = "Date of Birth";
                LblEventPlace.Text = "Place of Birth";
                LblDocOwnerName.Text = "Document Owner's Name";
                TxtCertificateName.Text = dt.IsAdvisory ? "Advisory on Deaths" : "CENODEATH";
                TxtEventDate.Text = dt.Dob;
                TxtTransDate.Text = dt.TranDate;
                TxtIssueDate.Text = dt.IssDate;
                LoadMatchingRecords(dt);
            }
            catch (Exception)
            {
                DisplayScannerError();
            }
        }

        /// <summary>
        /// The task returned by DisplayAlert is not awaited, so the caller carries on at once while
        /// the alert is showing.
        /// </summary>
        public void DisplayScannerError()
        {
            DisplayAlert("Error", "The QR code cannot be decrypted.", "OK");
        }

        /// <summary>
        /// Loads before calling the base so the page is filled as it appears. Because this runs on
        /// every appearance, all fields are re-read from ScannedValue each time.
        /// </summary>
        protected override void OnAppearing()
        {
            LoadData();
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// Replaces every "/" with ", ", so "A/B/C" becomes "A, B, C"; null input throws.
        /// </summary>
        string EventPlace(string placeDetails)
        {
            return placeDetails.Replace("/", ", ");
        }
    }
}
