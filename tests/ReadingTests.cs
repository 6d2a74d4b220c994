using System;
using System.Linq;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using FenneDor;
using Xunit;

public class ReadingTests
{
    // A certificate's QR text as the README makes it: pieces of at most 245 bytes, each encrypted
    // with the public half of the key that the example's platform sets, in base64, joined with '|'.
    static string Encrypt(string text)
    {
        var modulus = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "development_key.txt"))[0];
        using var rsa = RSA.Create(new RSAParameters { Modulus = Convert.FromBase64String(modulus), Exponent = new byte[] { 1, 0, 1 } });
        return Encrypt(text, rsa);
    }

    static string Encrypt(string text, RSA rsa)
    {
        return string.Join("|", Encoding.UTF8.GetBytes(text).Chunk(245).Select(piece => Convert.ToBase64String(rsa.Encrypt(piece, RSAEncryptionPadding.Pkcs1))));
    }

    static string Certificate(string requestType, string result = "1", string originalNumber = "T-0999", string matches = "")
    {
        return $"<TransactionData RequestType=\"{requestType}\" Result=\"{result}\" TransactionNumber=\"T-1001\" OriginalTransactionNumber=\"{originalNumber}\" "
            + "TransactionDate=\"2024-03-05\" IssueDate=\"2024-03-06\" DocumentOwnerName=\"JUAN DELA CRUZ\" CRSCopyNumber=\"CRS-77\" OutletCode=\"OUT-12\" "
            + "FathersName=\"PEDRO DELA CRUZ\" MothersName=\"MARIA SANTOS\" DateOfBirth=\"1990-01-05\" PlaceOfBirth=\"QUEZON CITY/METRO MANILA\" "
            + "DateOfMarriage=\"2015-06-20\" PlaceOfMarriage=\"CEBU CITY/CEBU\" DateOfDeath=\"2020-11-02\" PlaceOfDeath=\"DAVAO CITY/DAVAO DEL SUR\">"
            + matches + "</TransactionData>";
    }

    static Running Scanned(string qrText)
    {
        var app = new Running();
        app.Scan(qrText);
        return app;
    }

    [Fact]
    public void BirthCertificateShowsItsDetails()
    {
        var app = Scanned(Encrypt(Certificate("BIRTH")));

        Assert.IsType<CertificateDetails>(app.Top);
        Assert.Equal(new[] {
            "Result", "Birth Certificate", "Transaction Number", "T-1001", "Original Transaction Number", "T-0999",
            "Transaction Date", "03/05/2024", "Outlet Code", "OUT-12", "Issue Date (Date Processed)", "03/06/2024",
            "Document Owner's Name", "JUAN DELA CRUZ", "CRS Copy Number", "CRS-77", "Father's Name", "PEDRO DELA CRUZ",
            "Mother's Name", "MARIA SANTOS", "Date of Birth", "01/05/1990", "Place of Birth", "QUEZON CITY, METRO MANILA" }, app.Texts);
        Assert.Empty(app.Alerts);
    }

    // The app holds no key of its own: it reads with the one that the platform sets.
    [Fact]
    public void CertificateIsReadWithThePlatformsKey()
    {
        var app = new Running();
        using var key = RSA.Create(2048);
        var parameters = key.ExportParameters(true);
        AppSettings.Base64Modulus = Convert.ToBase64String(parameters.Modulus);
        AppSettings.Base64D = Convert.ToBase64String(parameters.D);
        app.Scan(Encrypt(Certificate("BIRTH"), key));

        Assert.Equal("Birth Certificate", app.Texts[1]);
    }

    [Fact]
    public void AdvisoryShowsItsMatchesAndTheirCount()
    {
        var app = Scanned("T-3001;;2024-03-05;2024-03-06;JUAN DELA CRUZ;CRS-79;OUT-12;CENOMAR;MARIA SANTOS;PEDRO DELA CRUZ;1990-01-05;MANILA/METRO MANILA;"
            + "JUAN DELA CRUZ`06/20/2015`CEBU CITY~JUAN D. CRUZ`02/11/2018`DAVAO CITY;ADVISORY");

        Assert.Equal("Advisory on Marriages", app.Texts[1]);
        Assert.Equal(new[] { "Most Likely Matches", "TWO (2)", "Most Likely Matches", "JUAN DELA CRUZ / 06/20/2015 / CEBU CITY", "JUAN D. CRUZ / 02/11/2018 / DAVAO CITY" },
            app.Texts.TakeLast(5));
    }

    [Theory]
    [InlineData("not a QR code of ours", false)]
    [InlineData("a text that is no XML", true)]
    public void UnreadableCodeShowsTheAlert(string text, bool encrypted)
    {
        var app = Scanned(encrypted ? Encrypt(text) : text);

        Assert.Equal(new[] { "Error: The QR code cannot be decrypted [Ok]" }, app.Alerts);
        Assert.IsType<MainPage>(app.Top);
    }

    [Fact]
    public void MarriageHidesTheParents_AndAnEmptyOriginalNumber()
    {
        var texts = Scanned(Encrypt(Certificate("MARRIAGE", originalNumber: ""))).Texts;

        Assert.Equal("Marriage Certificate", texts[1]);
        Assert.DoesNotContain("Father's Name", texts);
        Assert.DoesNotContain("MARIA SANTOS", texts);
        Assert.DoesNotContain("Original Transaction Number", texts);
        Assert.Equal(new[] { "Date of Marriage", "06/20/2015", "Place of Marriage", "CEBU CITY, CEBU" }, texts.TakeLast(4));
    }

    [Fact]
    public void DeathWithNoPositiveResultIsANegativeCertification()
    {
        var texts = Scanned(Encrypt(Certificate("DEATH", result: "0"))).Texts;

        Assert.Equal("Negative Certification", texts[1]);
        Assert.Equal(new[] { "Date of Death", "11/02/2020", "Place of Death", "DAVAO CITY, DAVAO DEL SUR" }, texts.TakeLast(4));
    }

    [Fact]
    public void CenomarFromXmlShowsItsMatches()
    {
        var matches = "<MatchingRecords><MatchingRecord Name=\" JUAN DELA CRUZ \" Date=\"2015-06-20\" Place=\"CEBU CITY\" /></MatchingRecords>";
        var texts = Scanned(Encrypt(Certificate("CENOMAR", matches: matches))).Texts;

        Assert.Equal("CENOMAR", texts[1]);
        Assert.Equal(new[] { "Place of Birth", "QUEZON CITY, METRO MANILA", "Most Likely Matches", "Most Likely Matches", "JUAN DELA CRUZ / 2015-06-20 / CEBU CITY" },
            texts.TakeLast(5));
    }

    [Fact]
    public void AdvisoryOnDeathsCountsItsMatchesInWords()
    {
        var matches = string.Join("~", Enumerable.Range(1, 21).Select(i => "NAME " + i + "`01/01/2000`CEBU CITY"));
        var texts = Scanned("T-3002;;2024-03-05;2024-03-06;JUAN DELA CRUZ;CRS-80;OUT-12;CENODEATH;MARIA SANTOS;PEDRO DELA CRUZ;1990-01-05;MANILA;" + matches + ";ADVISORY").Texts;

        Assert.Equal("Advisory on Deaths", texts[1]);
        Assert.Contains("TWENTY-ONE (21)", texts);
    }

    [Theory]
    [InlineData("2024-03-05", "MM/dd/yyyy", "03/05/2024")]
    [InlineData("2024/12/25 10:30:00", "MM/dd/yyyy", "12/25/2024")]
    [InlineData("03/05/2024", "MM/dd/yyyy", "03/05/2024")]
    [InlineData("05-03-24 x", "MM/dd/yyyy", "05-03-24 x")]
    [InlineData("  ", "MM/dd/yyyy", "")]
    [InlineData("2024-03-05", "yyyy", "2024-03-05")]
    public void GetDateInFormat(string date, string format, string expected)
    {
        new Running();

        Assert.Equal(expected, new CertificateDetails().GetDateInFormat(date, format));
    }
}
