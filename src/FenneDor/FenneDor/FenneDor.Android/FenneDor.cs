using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

using CsvHelper;
using CsvHelper.Configuration;

using FenneDor.Models;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ZXing;
using ZXing.Net.Mobile.Forms;

namespace FenneDor {
    public static class CertificateType {
        public const string Advisory = "ADVISORY";
        public const string Birth = "BIRTH";
        public const string Marriage = "MARRIAGE";
        public const string Death = "DEATH";
        public const string Cenomar = "CENOMAR";
        public const string CenoDeath = "CENODEATH";
        public const string CEMAR = "CEMAR";
        public const string Message = "The QR code cannot be decrypted";
        public const string PositiveOnBirth = "Birth Certificate";
        public const string PositiveOnMarriage = "Marriage Certificate";
        public const string PositiveOnDeath = "Death Certificate";
        public const string PositiveCertificate = "Positive";
        public const string NegativeCertificate = "Negative Certification";
        public const string RecordsSelectedByRSO = "Most Likely Matches";
        public const string RecordsCountSelectedByRSO = "Most Likely Matches";
        public const string PositiveCaseValue = "1";
        public const string AdvisoryOnDeaths = "Advisory on Deaths";
        public const string FathersName = "Father's Name";
        public const string MothersName = "Mother's Name";
        public const string Dob = "Date of Birth";
        public const string PoBirth = "Place of Birth";
        public const string HName = "Husband's Name";
        public const string WName = "Wife's Name";
        public const string Dom = "Date of Marriage";
        public const string PoMarriage = "Place of Marriage";
        public const string Dod = "Date of Death";
        public const string PoDeath = "Place of Death";
        public const string DocOwner = "Document Owner's Name";
        public const string OrigTransactionNo = "Original Transaction Number";
        public const string AdvisoryOnMarriage = "Advisory on Marriages";
        public const string AdvisoryOnDeath = "Advisory on Deaths";
        public static string EventDate { get; set; }
        public const string TransactionData = "TransactionData";
        public const string MotherName = "MothersName";
        public const string FatherName = "FathersName";
        public const string DateOfBirth = "DateOfBirth";
        public const string PlaceOfBirth = "PlaceOfBirth";
        public const string TransactionDate = "TransactionDate";
        public const string DocumentOwnerName = "DocumentOwnerName";
        public const string CrsCopyNumber = "CRSCopyNumber";
        public const string OutletCode = "OutletCode";
        public const string IssueDate = "IssueDate";
        public const string TransactionNumber = "TransactionNumber";
        public const string HusbandsName = "HusbandsName";
        public const string WifesName = "WifesName";
        public const string PlaceOfMarriage = "PlaceOfMarriage";
        public const string DateOfMarriage = "DateOfMarriage";
        public const string DateOfDeath = "DateOfDeath";
        public const string PlaceOfDeath = "PlaceOfDeath";
        public const string Result = "Result";
        public const string RequestType = "RequestType";
        public const string OriginalTransactionNumber = "OriginalTransactionNumber";
        public const string MatchingRecords = "MatchingRecords";
        public const string MatchingRecord = "MatchingRecord";
        public const string Name = "Name";
        public const string Date = "Date";
        public const string Place = "Place";
    }
    
    public enum DataParsingFormat {
        DataFormatXml,
        DataFormatCSV,
        TypeQRPositive = DataFormatXml,
        TypeQRAdvisory = DataFormatCSV
    }

    public enum ErrorMessage {
        Error,
        Ok
    }

    public class DocumentType {
        private bool _isAdvisory = false;
        public string Result { get; set; }
        public string HusbandsName { get; set; }
        public string WifesName { get; set; }
        public string DateOfDeath { get; set; }
        public string DateOfMarriage { get; set; }
        public string DateOfBirth { get; set; }
        public string TransactionDate { get; set; }
        public string DocumentOwnerName { get; set; }
        public string IssueDate { get; set; }

        public string Dob { get; set; }
        public string Dom { get; set; }
        public string Dod { get; set; }

        public string TranDate { get; set; }
        public string IssDate { get; set; }
        public string EventPlace { get; set; }
        public string TransactionNumber { get; set; }
        public string OriginalTransactionNumber { get; set; }
        public string CrsCopyNumber { get; set; }
        public string OutletCode { get; set; }

        public List<MatchingRecord> MatchingRecords { get; set; }

        public string MatchingRecordsCount { get; set; }        

        public bool IsAdvisory {
            get { return _isAdvisory; }
            set { _isAdvisory = value; }
        }
    }

    public class MatchingRecord {
        public string Place { get; set; }
        public string Date { get; set; }
        public string Name { get; set; }
    }

    public class QRDocumentType {

        #region CERTIFICATE DETAILS

        public string Result { get; set; }
        public string HusbandsName { get; set; }
        public string WifesName { get; set; }
        public string DateOfDeath { get; set; }
        public string DateOfMarriage { get; set; }
        public string DateOfBirth { get; set; }
        public string RequestDate { get; set; }
        public string DocumentOwnerName { get; set; }
        public string IssueDate { get; set; }

        public string Dob { get; set; }
        public string Dom { get; set; }
        public string Dod { get; set; }

        public string TranDate { get; set; }
        public string MotherName { get; set; }
        public string FatherName { get; set; }
        public string RequestSubType { get; set; }
        public string TransNumber { get; set; }
        public string EventDate { get; set; }
        public string CRSCopyNo { get; set; }
        public string PriName { get; set; }
        public string SecName { get; set; }
        public string Outlet { get; set; }
        public string ProcessDate { get; set; }

        public string EventPlace { get; set; }
        public string OriginalTransNumber { get; set; }

        #endregion

        #region MATCHING RECORD DETAILS

        public string Place { get; set; }
        public string Date { get; set; }
        public string Name { get; set; }
        public string NumberToWords { get; set; }

        public List<MatchingRecord> MatchingRecords { get; set; }

        #endregion
    }

    public class QRCsvModel {
        public string TransactionNumber { get; set; }
        public string OriginalTransactionNumber { get; set; }
        public string TransactionDate { get; set; }
        public string IssueDate { get; set; }
        public string DocumentOwnerName { get; set; }
        public string CRSCopyNumber { get; set; }
        public string OutletCode { get; set; }
        public string RequestType { get; set; }
        public string MotherName { get; set; }
        public string FatherName { get; set; }
        public string DOB { get; set; }
        public string PlaceOfBirth { get; set; }
        public string MatchingRecords { get; set; }
        public string Result { get; set; }
    }

    public class ExtendedViewCell : ViewCell {
        public static readonly BindableProperty SelectedBackgroundColorProperty = BindableProperty.Create("SelectedBackgroundColor", typeof(Color), typeof(ExtendedViewCell), Color.Default);
        public Color SelectedBackgroundColor {
            get {
                return (Color)GetValue(SelectedBackgroundColorProperty);
            }
            set {
                SetValue(SelectedBackgroundColorProperty, value);
            }
        }
    }

    public partial class MainPage : Xamarin.Forms.ContentPage {
        static string base64Modulus => AppSettings.Base64Modulus;
        static string base64D => AppSettings.Base64D;
        public MainPage() {
            InitializeComponent();
            ToolbarItems.Add(new ToolbarItem("About", "", () => {
                Navigation.PushAsync(new AboutPage());
            }));

            TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) => {
                var item = new AboutListItem_UI {
                    Title = "How to Use",
                    Value = AboutInfo.HowToUse
                };
                Navigation.PushAsync(new AboutDetailPage(item));
            };
            LabelHowTo.TextColor = MainPage.ColorBlue;
            LabelHowTo.GestureRecognizers.Add(tapGestureRecognizer);
        }

        public static Color ColorBlue = Color.FromRgba(0, (double)122 / 255, 1F, 1F);

        public string ScannedValue { get; set; }

        //Read Certificate Button Click Event
        private async void btnScan_Clicked(object sender, EventArgs e) {
            ZXingScannerPage scanPage = new ZXingScannerPage();

            //Subscribe Scan Event
            scanPage.OnScanResult += (scannerInputValue) => {
                scanPage.IsScanning = false;
                Device.BeginInvokeOnMainThread(() => {
                    try {
                        Navigation.PopAsync();
                        ScannedValue = scannerInputValue.Text;
                        string certificateData = "";
                        CsvHelper.Configuration.Configuration csvConfig = new CsvHelper.Configuration.Configuration() {
                            Delimiter = ";",
                            Encoding = Encoding.UTF8,
                            HasHeaderRecord = false,
                            IgnoreBlankLines = true,
                            BadDataFound = null,
                            MissingFieldFound = null,
                            CultureInfo = CultureInfo.InvariantCulture
                        };
                        QRCsvModel csvModel;

                        using (StringReader reader = new StringReader(ScannedValue)) {
                            using (CsvReader csvReader = new CsvReader(reader, csvConfig)) {
                                csvReader.Read();
                                csvModel = csvReader.GetRecord<QRCsvModel>();
                            }
                        }

                        var isAdvisory = false;
                        if (csvModel.Result.Contains(CertificateType.Advisory)) {
                            isAdvisory = true;
                            certificateData = ScannedValue;
                        } else {
                            string[] scanResult = ScannedValue.Split('|');
                            foreach (var encryptedItem in scanResult) {
                                byte[] encryptedData = Convert.FromBase64String(encryptedItem);
                                certificateData += DecryptUsingRSAAlgorithm(encryptedData);
                            }
                        }

                        var scannedValue = certificateData.Trim();
                        CertificateDetails certificateDetails = new CertificateDetails { ScannedValue = certificateData, DataFormat = (isAdvisory ? DataParsingFormat.TypeQRAdvisory : DataParsingFormat.TypeQRPositive) };
                        if (!isAdvisory) {
                            if (!scannedValue.StartsWith("<") && !scannedValue.EndsWith(">")) {
                                DisplayAlert(ErrorMessage.Error.ToString(), "The QR code cannot be decrypted", ErrorMessage.Ok.ToString());
                                return;
                            } else if (scannedValue.Contains("�") || scannedValue.Contains("���")) {
                                DisplayAlert(ErrorMessage.Error.ToString(), "The QR code cannot be decrypted", ErrorMessage.Ok.ToString());
                                return;
                            }
                        }
                        Navigation.PushAsync(certificateDetails);
                    } catch (Exception) {
                        DisplayAlert(ErrorMessage.Error.ToString(), "The QR code cannot be decrypted", ErrorMessage.Ok.ToString());
                    }
                });
            };

            //Page Navigation - Contains camera
            await Navigation.PushAsync(scanPage);
        }

        //Decrypting Scanned QR Data
        public string DecryptUsingRSAAlgorithm(byte[] message) {
            var modulus = BigInt(Convert.FromBase64String(base64Modulus));
            var d = BigInt(Convert.FromBase64String(base64D));

            //Decrypt
            var decrypted = System.Numerics.BigInteger.ModPow(BigInt(message), d, modulus);

            //Convert as byte array
            byte[] decryptedDataFinal = decrypted.ToByteArray();

            int nullAt = Array.IndexOf(decryptedDataFinal, (byte)0);
            if (nullAt != -1) {
                Array.Resize(ref decryptedDataFinal, nullAt);
            }
            Array.Reverse(decryptedDataFinal);
            return Encoding.UTF8.GetString(decryptedDataFinal);
        }

        //To Make BigInteger
        static System.Numerics.BigInteger BigInt(byte[] data) {
            byte[] bytes = (byte[])data.Clone();
            Array.Reverse(bytes);
            byte[] temp = new byte[bytes.Length + 1];
            Array.Copy(bytes, temp, bytes.Length);
            return new System.Numerics.BigInteger(temp);
        }
    }
}
