/*
 * Checks how SSLClass parses the device's JSON lists, with no socket involved. Each test builds a
 * fresh SSLClass and passes a JSON string to one of the ...JSON methods. It then reads the count,
 * from the return value or a Count property, and calls a Refresh method with a one-based index,
 * which loads one entry into the flat properties. The path tests also count CustomJSONPathParse
 * events, and the bookmark test writes a changed list with WriteBookmarksJSONFile and reads it
 * back into a second instance. The last test passes null and truncated JSON to each of six
 * parsers.
 */
using Xunit;

namespace SSLInterface.Tests
{
    public class ListTests
    {
        #region Mounts
        [Fact]
        public void MountsJSON_CountsAndRefreshReadsTheEntry()
        {
            SSLClass ssl = new SSLClass();
            ssl.MountsJSON("""[{"name":"USB","id":"1","type":"usb","status":"ok","perms":"rw"},{"name":"FTP","id":"2","type":"ftp","status":"mounted","perms":"ro"}]""");

            Assert.Equal(2, ssl.MountCount);
            // Index 2 selects the second entry, so the refresh is one-based; the five string
            // properties then hold FTP's name, id, type, status and perms in that order.
            ssl.MountRefresh(2);
            Assert.Equal(new[] { "FTP", "2", "ftp", "mounted", "ro" }, new[] { ssl.MountName, ssl.MountID, ssl.MountType, ssl.MountStatus, ssl.MountPermissions });
        }
        #endregion

        #region Paths
        [Fact]
        public void PathRefresh_TakesTheFirstUploadStatusAndEmptyForNoDownloadStatus()
        {
            SSLClass ssl = new SSLClass();
            ssl.CustomJSONPathParse += (sender, e) => { };
            // The entry has no downloadStatus key and two upload status keys, so the asserts
            // expect an empty download status and the FTPUploadStatus value, which is the first of
            // the two in the object.
            ssl.PathsJSON("""[{"name":"a.pdf","type":"file","preload":1,"FTPUploadStatus":"uploading","boxUploadStatus":"done"}]""");

            ssl.PathRefresh(1);
            Assert.Equal("a.pdf", ssl.PathName);
            Assert.Equal("file", ssl.PathType);
            Assert.Equal(1, ssl.PathPreload);
            Assert.Equal("", ssl.PathDownloadStatus);
            Assert.Equal("uploading", ssl.PathUploadStatus);
        }

        [Fact]
        public void PathsJSON_FiresOnlyWhenTheListChanges()
        {
            SSLClass ssl = new SSLClass();
            int nFired = 0;
            ssl.CustomJSONPathParse += (sender, e) => nFired++;
            string sPaths = """[{"name":"a.pdf","type":"file","preload":1},{"name":"b.mp4","type":"video","preload":0,"downloadStatus":"loading"}]""";

            // Trace: the first call fires (1), and the identical string fires nothing (still 1).
            // Changing b's downloadStatus from loading to done fires (2). Each Replace starts from
            // the original string, so the last list differs from the one before it in two ways,
            // b's status going back to loading and its preload going from 0 to 1, and it fires
            // (3).
            ssl.PathsJSON(sPaths);
            Assert.Equal(1, nFired);
            Assert.Equal(2, ssl.PathCount);
            ssl.PathsJSON(sPaths);
            Assert.Equal(1, nFired);
            ssl.PathsJSON(sPaths.Replace("loading", "done"));
            Assert.Equal(2, nFired);
            ssl.PathsJSON(sPaths.Replace("\"preload\":0", "\"preload\":1"));
            Assert.Equal(3, nFired);
        }
        #endregion

        #region Downloads and uploads
        [Fact]
        public void DownloadsJSON_DropsAbortedEntries()
        {
            SSLClass ssl = new SSLClass();
            // Both entries whose status is abort are left out, so the return value and
            // DownloadCount are 1, and index 1 is file c rather than a.
            short nCount = ssl.DownloadsJSON("""[{"filename":"a","status":"abort"},{"filename":"b","status":"abort"},{"filename":"c","status":"done","preload":1}]""");

            Assert.Equal(1, nCount);
            Assert.Equal(1, ssl.DownloadCount);
            ssl.DownloadRefresh(1);
            Assert.Equal("c", ssl.DownloadName);
            Assert.Equal("done", ssl.DownloadStatus);
            Assert.Equal(1, ssl.DownloadPreload);
        }

        [Fact]
        public void UploadsJSON_DropsAbortedEntriesAndRefreshFillsEveryField()
        {
            SSLClass ssl = new SSLClass();
            // Here the dropped status is spelled aborted, and y.pdf becomes index 1; its numeric
            // fields come back as shorts in the order progress, index, sessionid, presentationid.
            short nCount = ssl.UploadsJSON("""[{"file":"x","status":"aborted"},{"file":"y.pdf","status":"uploading","progress":40,"index":2,"target":"FTP","sessionid":7,"presentationid":3,"uid":"u1","option":"copy"}]""");

            Assert.Equal(1, nCount);
            ssl.UploadRefresh(1);
            Assert.Equal(new[] { "y.pdf", "uploading", "FTP", "u1", "copy" }, new[] { ssl.UploadName, ssl.UploadStatus, ssl.UploadTarget, ssl.UploadUID, ssl.UploadOption });
            Assert.Equal(new short[] { 40, 2, 7, 3 }, new[] { ssl.UploadProgress, ssl.UploadIndex, ssl.UploadSessionID, ssl.UploadPresentationID });
        }
        #endregion

        #region Bookmarks
        [Fact]
        public void Bookmarks_ChangedListIsWrittenAndReadBack()
        {
            SSLClass ssl = new SSLClass();
            // The list sits under the bookmarks key of the first array element, and the return
            // value is the number of entries in it, 2.
            Assert.Equal(2, ssl.BookmarksJSON("""[{"bookmarks":[{"NAME":"A","URL":"a.html"},{"NAME":"B","URL":"b.html"}]}]"""));
            // Trace: adding C to A, B gives A, B, C, and deleting one-based index 1 then removes
            // A, which leaves B, C.
            ssl.AddBookmark("C", "c.html");
            ssl.DeleteBookmark(1);

            SSLClass written = new SSLClass();
            // A second instance parses the written text, so the test checks the output format
            // rather than the first instance's in-memory list; the count and order must come back
            // as B then C.
            Assert.Equal(2, written.BookmarksJSON(ssl.WriteBookmarksJSONFile()));
            written.BookmarksRefresh(1);
            Assert.Equal(("B", "b.html"), (written.BookmarksName, written.BookmarksURL));
            written.BookmarksRefresh(2);
            Assert.Equal(("C", "c.html"), (written.BookmarksName, written.BookmarksURL));
        }
        #endregion

        #region vMeeting and time
        [Fact]
        public void vMeetingJSON_ReadsSessionsWithAnEmptyOrganizer()
        {
            SSLClass ssl = new SSLClass();
            // Session s1 gives its organizer as the string [] and session s2 gives it as an
            // object; s2 has no subject, start, end or state, so only its organizer, private flag
            // and PIN are checked.
            ushort nCount = ssl.vMeetingJSON("""[{"organizer":"[]","private":true,"id":"s1","subject":"Review","start":1700000000,"end":1700003600,"pin":1234,"state":1},{"organizer":{"email":"b@c","name":"Bea"},"private":false,"id":"s2","pin":123456}]""");

            Assert.Equal(2, nCount);
            ssl.vMeetingRefresh(1);
            Assert.Equal(new[] { "", "Review", "s1" }, new[] { ssl.vMeetingOrganizer, ssl.vMeetingSubject, ssl.vMeetingSessionID });
            // A private value of true reads as 1, and the Unix start and end seconds come back
            // unchanged.
            Assert.Equal(new[] { 1, 1700000000, 1700003600, 1, 1234 }, new[] { ssl.vMeetingPrivate, ssl.vMeetingStartTime, ssl.vMeetingEndTime, ssl.vMeetingState, ssl.vMeetingPIN });
            ssl.vMeetingRefresh(2);
            Assert.Equal("Bea", ssl.vMeetingOrganizer);
            Assert.Equal(0, ssl.vMeetingPrivate);
            // 123456 is greater than 65535, so vMeetingPIN must hold more than 16 bits.
            Assert.Equal(123456, ssl.vMeetingPIN);
        }

        [Fact]
        public void ConvertTimeStamp_GivesTheUtcDate()
        {
            SSLClass ssl = new SSLClass();
            // The six short fields must match the UTC calendar date and time of this Unix
            // timestamp, with no local offset applied.
            ssl.ConvertTimeStamp(1700000000);

            Assert.Equal(new short[] { 2023, 11, 14, 22, 13, 20 }, new[] { ssl.dateYear, ssl.dateMonth, ssl.dateDay, ssl.dateHour, ssl.dateMinute, ssl.dateSecond });
        }
        #endregion

        #region Error paths
        [Fact]
        public void JSONMethods_ReturnZeroForNullOrMalformedJSON()
        {
            SSLClass ssl = new SSLClass();
            // Both null and an array cut off after a key count as failure, and the four parsers
            // that return a value must give 0.
            foreach (string sJSON in new[] { null, "[{\"name\":" })
            {
                Assert.Equal(0, ssl.DownloadsJSON(sJSON));
                Assert.Equal(0, ssl.UploadsJSON(sJSON));
                Assert.Equal(0, ssl.BookmarksJSON(sJSON));
                Assert.Equal(0, ssl.vMeetingJSON(sJSON));
                ssl.MountsJSON(sJSON);
                ssl.PathsJSON(sJSON);
            }
            // MountsJSON and PathsJSON return no checked value here, so their failure shows up
            // only as counts that are still 0 after both inputs.
            Assert.Equal(0, ssl.MountCount);
            Assert.Equal(0, ssl.PathCount);
        }
        #endregion
    }
}
