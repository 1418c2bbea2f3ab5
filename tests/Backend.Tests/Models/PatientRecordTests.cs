/*
 * One test on the shared models database checks that allergy, change, check and order logs,
 * documents and import id map rows are stored and found per patient. xUnit builds a new instance
 * for each test, so the constructor empties the side tables and then calls PatientTests.Clear
 * before every test. NewPatient comes from PatientTests through the static import.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NorviDor.DatabaseModels;
using Xunit;
using static Backend.Tests.Models.PatientTests;

namespace Backend.Tests.Models
{
    /// <summary>
    /// A patient's allergies, change, check and order logs, documents and the import id map.
    /// </summary>
    [Collection(ModelsCollection.Name)]
    public class PatientRecordTests
    {
        private readonly ModelsDatabase db;

        public PatientRecordTests(ModelsDatabase db)
        {
            this.db = db;
            // The side-table rows are deleted first, and only then does PatientTests.Clear run.
            db.Clear(typeof(PatientChangeLog), typeof(PatientCheckLog), typeof(PatientOrderLog), typeof(PatientDocument), typeof(PatientMap));
            PatientTests.Clear(db);
        }

        [Fact]
        public void SideRecordsAreKeptPerPatient()
        {
            var rose = new Facility { Name = "Rose Court" };
            rose.SmartSave();
            Patient ann = NewPatient("Ann", "Smith", rose);
            Patient bob = NewPatient("Bob", "Jones", rose);

            new PatientAllergy { Patient = ann, GenericName = "penicillin" }.SmartSave();
            new PatientAllergy { Patient = ann, GenericName = "aspirin" }.SmartSave();
            new PatientAllergy { Patient = bob, GenericName = "codeine" }.SmartSave();
            // The lookup's order is not part of what is checked, so the names are sorted; bob's
            // codeine row must not appear.
            Assert.Equal(new[] { "aspirin", "penicillin" }, PatientAllergy.FindByPatient(ann.Id).Select(a => a.GenericName).OrderBy(n => n));

            PatientChangeLog.Save(ann, (PatientChangeAction)1, "room changed", null);
            // The two change logs are written more than a second apart, so their times differ.
            // FindLogs is expected to return the newest first, with "doctor changed" before "room
            // changed".
            System.Threading.Thread.Sleep(1100);
            PatientChangeLog.Save(ann, (PatientChangeAction)2, "doctor changed", null);
            Assert.Equal(new[] { "doctor changed", "room changed" }, PatientChangeLog.FindLogs(ann).Select(l => l.Note));
            Assert.Empty(PatientChangeLog.FindLogs(bob));

            PatientCheckLog.AddLog(ann.Id, 7);
            PatientCheckLog.AddLog(bob.Id, 8);
            // A window from today to tomorrow holds both logs just added; the next line's window
            // ends yesterday and must hold none.
            Assert.Equal(2, PatientCheckLog.FindByPatients(new List<int> { ann.Id, bob.Id }, DateTime.Today, DateTime.Today.AddDays(1)).Length);
            Assert.Empty(PatientCheckLog.FindByPatients(new List<int> { ann.Id }, DateTime.Today.AddDays(-9), DateTime.Today.AddDays(-1)));

            var week = new DateTime(2024, 5, 6);
            new PatientOrderLog { FacilityID = rose.Id, PatientID = ann.Id, PackType = "P", PackStartDate = week, PackEndDate = week.AddDays(6), DateUpdated = week }.SmartSave();
            new PatientOrderLog { FacilityID = rose.Id, PatientID = bob.Id, PackType = "P", PackStartDate = week.AddDays(7), PackEndDate = week.AddDays(13), DateUpdated = week }.SmartSave();
            // ann's pack runs 6–12 May and bob's 13–19 May, both inside 6–26 May. The facility and
            // patient overload keeps only ann's, and the facility-only overload on the next line
            // returns both.
            Assert.Equal(ann.Id, Assert.Single(PatientOrderLog.FindOrderLogs(rose, ann, week, week.AddDays(20))).PatientID);
            Assert.Equal(2, PatientOrderLog.FindOrderLogs(rose, week, week.AddDays(20)).Length);

            var letter = new PatientDocument { PatientID = ann.Id, Title = "Discharge letter", UploadTime = week };
            letter.SmartSave();
            // Content is set after the row is saved, and the FindById below reads it back from a
            // fresh lookup.
            letter.SetContent(Encoding.UTF8.GetBytes("discharged on warfarin"));
            new PatientDocument { PatientID = ann.Id, Title = "Chart", UploadTime = week }.SmartSave();
            Assert.Equal("discharged on warfarin", Encoding.UTF8.GetString(PatientDocument.FindById(letter.ID).Content));
            Assert.Equal(2, PatientDocument.FindByPatient(ann.Id).Length);
            Assert.Empty(PatientDocument.FindByPatient(bob.Id));

            // PatientMap rows get their Id from the test and are written with CreateAndFlush;
            // after DeleteAll no old id is found.
            new PatientMap { Id = 1, OldID = 500, NewID = ann.Id }.CreateAndFlush();
            new PatientMap { Id = 2, OldID = 501, NewID = bob.Id }.CreateAndFlush();
            Assert.Equal(bob.Id, PatientMap.FindById(2).NewID);
            Assert.Equal(ann.Id, Assert.Single(PatientMap.FindByOldID(500)).NewID);
            PatientMap.DeleteAll();
            Assert.Empty(PatientMap.FindByOldID(501));
        }
    }
}
