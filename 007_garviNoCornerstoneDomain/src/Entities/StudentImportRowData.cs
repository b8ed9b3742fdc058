/*
 * Holds one imported row as a list of string cells behind a SetProperty-backed property. Both the
 * field initializer and InitializeNewInstance assign an empty list, so StudentImportRow starts
 * non-null.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using garviNo.Cornerstone.Configuration;
using garviNo.Cornerstone.DomainLibrary;
using garviNo.Cornerstone.Utility;

namespace garviNo.Cornerstone.Domain.Entities {
    public class StudentImportRowData : Entity, IStudentImportRowData {

        private List<string> studentImportRow = new List<string>();

        public StudentImportRowData() { }
        public override void InitializeNewInstance() {
            base.InitializeNewInstance();
            // Replaces the initializer's list with a fresh empty one, so cells added before this
            // call are dropped.
            studentImportRow = new List<string>();
        }

        #region Properties

        public virtual List<string> StudentImportRow {
            get { return studentImportRow; }
            // The getter returns the stored list itself, so callers adding or removing cells
            // change this row directly without going through SetProperty.
            set { SetProperty("StudentImportRow", ref studentImportRow, value); }
        }
        #endregion
    }
}
