/*
 * Holds one medication line in memory: drug codes and names, pack, route and frequency text, and
 * eight numbered doses with matching timeslot and text slots. It also holds short-course and
 * Sinemet settings and flags such as PRN and S8. It carries no ActiveRecord attributes, so the
 * mapping layer never reads it from or writes it to the database.
 */
using System;

namespace NorviDor.DatabaseModels
{
    public class MedRecord
    {
        public string DrugCode { get; set; }
        public string DrugName { get; set; }
        public string AltName { get; set; }
        public string zPackType { get; set; }
        public string PackAs { get; set; }
        public string RouteDescription { get; set; }
        public string Dir { get; set; }
        public string FrequencyDescription { get; set; }
        public double ShortCourseDose { get; set; }
        public double SinemetDose { get; set; }
        /// <summary>
        /// Eight fixed slots instead of a collection, so code that walks the doses must name each
        /// property; the same holds for Timeslot1 to 8 and Dose1z to 8z.
        /// </summary>
        public double Dose1 { get; set; }
        public double Dose2 { get; set; }
        public double Dose3 { get; set; }
        public double Dose4 { get; set; }
        public double Dose5 { get; set; }
        public double Dose6 { get; set; }
        public double Dose7 { get; set; }
        public double Dose8 { get; set; }
        public string Description { get; set; }
        public string SameAs { get; set; }
        /// <summary>
        /// Nullable, so a missing start or end date stays null.
        /// </summary>
        public DateTime? ShortcourseStart { get; set; }
        public DateTime? ShortcourseEnd { get; set; }
        public string AltBrands { get; set; }
        public string Notes { get; set; }
        public string Timeslot1 { get; set; }
        public string Timeslot2 { get; set; }
        public string Timeslot3 { get; set; }
        public string Timeslot4 { get; set; }
        public string Timeslot5 { get; set; }
        public string Timeslot6 { get; set; }
        public string Timeslot7 { get; set; }
        public string Timeslot8 { get; set; }
        public bool Shortcourse { get; set; }
        public bool Sinemet { get; set; }
        public bool IsPRN { get; set; }
        public bool IsS8Drug { get; set; }
        public string Dose1z { get; set; }
        public string Dose2z { get; set; }
        public string Dose3z { get; set; }
        public string Dose4z { get; set; }
        public string Dose5z { get; set; }
        public string Dose6z { get; set; }
        public string Dose7z { get; set; }
        public string Dose8z { get; set; }
        public bool HandPacked { get; set; }
        public string FoilLabel { get; set; }
    }
}
