/*
 * Script rows are written with Ids set by the test through CreateAndFlush; repeats-left rows get
 * theirs from SmartSave. Script lookups go by script number with or without a patient, and
 * repeats-left lookups go by patient, drug or id.
 */
using System;
using System.Linq;
using NorviDor.DatabaseModels;
using Xunit;

namespace Backend.Tests.Models
{
    /// <summary>
    /// The cached dispensing-system scripts and the repeats left per patient and drug.
    /// </summary>
    [Collection(ModelsCollection.Name)]
    public class SolreniaNXTScriptTests
    {
        public SolreniaNXTScriptTests(ModelsDatabase db)
        {
            db.Clear(typeof(SolreniaNXTScript), typeof(SolreniaNXT_RPTS_Left));
        }

        [Fact]
        public void ScriptsAreFoundByNumberAndRepeatsLeftByPatient()
        {
            new SolreniaNXTScript { Id = 1, ScriptNumber = 3001, PatientId = 9, PrescriberName = "Dr Wu", RepeatNumber = 1, Repeats = 5, DispenseDate = new DateTime(2024, 3, 4), Description = "Norvasc 5mg" }.CreateAndFlush();
            new SolreniaNXTScript { Id = 2, ScriptNumber = 3001, PatientId = 10, PrescriberName = "Dr Wu", RepeatNumber = 2, Repeats = 5, DispenseDate = new DateTime(2024, 3, 5) }.CreateAndFlush();
            new SolreniaNXTScript { Id = 3, ScriptNumber = 3002, PatientId = 9 }.CreateAndFlush();
            var aml = new SolreniaNXT_RPTS_Left { PatientId = 9, DrugCode = "AML5", RepeatsLeft = 4, DateDispensed = new DateTime(2024, 3, 4) };
            var pan = new SolreniaNXT_RPTS_Left { PatientId = 9, DrugCode = "PAN500", RepeatsLeft = 2 };
            aml.SmartSave();
            pan.SmartSave();
            aml.RepeatsLeft = 3;
            // Saving aml a second time updates its row rather than adding one: FindAll below still
            // counts two rows, and RepeatsLeft reads 3.
            aml.SmartSave();

            SolreniaNXTScript[] byNumber = SolreniaNXTScript.SolreniaNXTScriptByScriptNumber(3001);
            Assert.Equal(new[] { 1, 2 }, byNumber.Select(s => s.RepeatNumber).OrderBy(n => n));
            Assert.Equal("Norvasc 5mg", byNumber.Single(s => s.RepeatNumber == 1).Description);
            Assert.Equal(new DateTime(2024, 3, 5), byNumber.Single(s => s.RepeatNumber == 2).DispenseDate);
            // Script 3001 exists for patients 9 and 10, and the patient filter keeps only Id 2.
            Assert.Equal(2, Assert.Single(SolreniaNXTScript.SolreniaNXTScriptByPatientScriptNumber(3001, 10)).Id);
            Assert.Empty(SolreniaNXTScript.SolreniaNXTScriptByPatientScriptNumber(3002, 10));

            // The patient id comes before the drug code, the reverse of the method name's order.
            Assert.Equal(3, SolreniaNXT_RPTS_Left.FindByDrugCodePatientId(9, "AML5").RepeatsLeft);
            Assert.Equal(new[] { "AML5", "PAN500" }, SolreniaNXT_RPTS_Left.FindByPatientId(9).Select(r => r.DrugCode).OrderBy(c => c));
            Assert.Equal(2, SolreniaNXT_RPTS_Left.FindAll().Length);
            Assert.Equal("PAN500", SolreniaNXT_RPTS_Left.FindById(pan.Id).DrugCode);
            Assert.True(SolreniaNXT_RPTS_Left.IsExistingID(pan.Id));
            // Patient 10 has no repeats-left rows, and the lookup gives null.
            Assert.Null(SolreniaNXT_RPTS_Left.FindByDrugCodePatientId(10, "AML5"));
        }
    }
}
