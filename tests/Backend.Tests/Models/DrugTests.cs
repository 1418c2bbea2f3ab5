/*
 * Tests the catalogue's lookups by code, barcode, register number, generic code, MIMS codes and
 * name patterns, and the queries over authorised medicines. The constructor clears Drug and
 * DrugAPN, so each test sees only the drugs it saves. NewDrug fixes the strength at 500mg and
 * leaves the register number and generic code null unless they are given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NorviDor.DatabaseModels;
using Xunit;

namespace Backend.Tests.Models
{
    /// <summary>
    /// Finding drugs in the catalogue, authorising medicines.
    /// </summary>
    [Collection(ModelsCollection.Name)]
    public class DrugTests
    {
        private readonly ModelsDatabase db;

        public DrugTests(ModelsDatabase db)
        {
            this.db = db;
            db.Clear(typeof(DrugAPN), typeof(Drug));
        }

        private static Drug NewDrug(string code, string name, string genname, string type, string austr = null, string genericCode = null)
        {
            return new Drug { Code = code, Name = name, Genname = genname, Type = type, Austr = austr, GenericCode = genericCode, Strength = "500mg" };
        }

        [Fact]
        public void DrugsAreFoundByTheirCodesAndNames()
        {
            Drug panadol = NewDrug("F1", "Panadol", "paracetamol", "Tablets", "1001", "G1");
            panadol.Productcode = 11; panadol.Formcode = 2; panadol.Packcode = 3; panadol.Itemcode = 4;
            panadol.SmartSave();
            NewDrug("F2", "Panamax", "paracetamol", "Capsules", "1002", "G1").SmartSave();
            NewDrug("F3", "Ventolin", "salbutamol", "Inhaler").SmartSave();
            new DrugAPN { Code = "F1", APN = "9300001" }.SmartSave();

            Assert.Equal("Panamax", Assert.Single(Drug.FindByCode("F2")).Name);
            Assert.Equal("F3", Drug.FindByCode2("F3").Code);
            Assert.Equal("F1", Drug.FindByAPN("9300001").Code);
            Assert.Equal("F2", Drug.FindByAUSTR("1002").Code);
            // An unknown register number gives null.
            Assert.Null(Drug.FindByAUSTR("0"));
            Assert.Equal(new[] { "F1", "F2" }, Drug.FindByGenericCode("G1").Select(d => d.Code).OrderBy(c => c));
            Assert.Equal("F1", Drug.FindByMIMSCodes(11, 2, 3, 4).Code);
            Assert.Equal(new[] { "F1", "F3" }, Drug.FindDrugByListCodes(new List<string> { "F1", "F3" }).Select(d => d.Code).OrderBy(c => c));

            // "pana" matches both brand names.
            Assert.Equal(new[] { "Panadol", "Panamax" }, Drug.FindByNames("pana", "").Select(d => d.Name).OrderBy(n => n));
            // With two terms, either can match: one picks up Ventolin and the other the two
            // paracetamol drugs.
            Assert.Equal(new[] { "F1", "F2", "F3" }, Drug.FindByNames("vento", "PARA").Select(d => d.Code).OrderBy(c => c));
            // With an empty and a null term, all three drugs come back.
            Assert.Equal(3, Drug.FindByNames("", null).Length);
            // The caller supplies the LIKE wildcards. %PARA% is in neither brand name, so F1 and
            // F2 must be matched through their generic name.
            Assert.Equal(new[] { "F1", "F2" }, Drug.FindByName("%PARA%").Select(d => d.Code));
            // Ventolin, an Inhaler, is left out, even with the match-all pattern.
            Assert.Equal(new[] { "F1", "F2" }, Drug.FindByNameFromTablets("%").Select(d => d.Code));
            // Two drugs share the generic name, but only one entry is expected.
            Assert.Equal(new[] { "paracetamol" }, Drug.FindByGenericName("PARA%"));
            Assert.Equal(new[] { "Panadol", "Panamax", "Ventolin" }, Drug.FindAllDrugData().Select(d => d.Name));
            // FindAllDrugs is expected to leave out Ventolin, the only drug saved without a
            // register number or generic code, while FindAllDrugData keeps it.
            Assert.Equal(new[] { "F1", "F2" }, Drug.FindAllDrugs().Select(d => d.Code));
        }

        [Fact]
        public void AuthorisedMedicinesAreFoundAndTheLatestFirst()
        {
            Drug panadol = NewDrug("A1", "Panadol", "paracetamol", "Tablets", genericCode: "G7");
            panadol.AuthorisedMedicine = true;
            panadol.AuthorisedDateTime = DateTime.Now;
            panadol.PreferredBrandCode1 = "A2";
            panadol.SmartSave();
            Drug panamax = NewDrug("A2", "Panamax", "paracetamol", "Capsules", genericCode: "G7");
            panamax.AuthorisedMedicine = true;
            panamax.AuthorisedDateTime = DateTime.Now.AddDays(-3);
            panamax.ExcludeFromScriptReport = true;
            panamax.SmartSave();
            NewDrug("A3", "Ventolin", "salbutamol", "Inhaler").SmartSave();

            // A1 was authorised now and A2 three days ago, so A1 is the latest.
            Assert.Equal("A1", Drug.FindLatestAuthorisedMedicine().Code);
            Assert.Equal("A2", Drug.FindAuthorisedMedicine("A1").PreferredBrandCode1);
            Assert.Null(Drug.FindAuthorisedMedicine("A3"));
            Assert.Equal(new[] { "A1", "A2" }, Drug.FindAuthorisedMedicinesByGenericCode("G7").Select(d => d.Code).OrderBy(c => c));
            // A2 is the only drug with ExcludeFromScriptReport set.
            Assert.Equal("A2", Assert.Single(Drug.FindDrugsNotInScriptReport()).Code);

            panadol.AuthorisedMedicine = false;
            panadol.SmartSave();
            // Once A1 loses its authorisation, A2 becomes the latest.
            Assert.Equal("A2", Drug.FindLatestAuthorisedMedicine().Code);
            // Both name matches come back, with the now-unauthorised Panadol first.
            Assert.Equal(new[] { false, true }, Drug.FindByNameSolreniaDrugsOnly("pana").Select(d => d.AuthorisedMedicine));
            // The cached lookup is expected to return the very instance saved in this test.
            Assert.Same(panadol, Drug.FindByCodeCaching("A1"));
        }
    }
}
