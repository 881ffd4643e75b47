/*
 * Formats the synchronization outcome as plain text and lets the user save it. BuildReport writes
 * new and deleted data-structure items, then one section per rule for entries with a position ID,
 * then a global custom bucket section for entries with a null key. Each section lists added,
 * updated and deleted items through WriteChangedSynchronizationItems, followed by a separator
 * line. SaveReportToFile asks for a path in a save dialog and writes the text there.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using SOLRETOR.Business;
using SOLRETOR.Business.Helpers;
using SOLRETOR.Data;

namespace SOLRETOR.Presentation.SynoLin.Helpers
{
    public static class SynchronizationReportBuilder
    {
        public static string BuildReport(List<string> newItems, List<string> deletedItems, List<KeyValuePair<int?, ChangedSynchronizationItems>> changedItems, RSTranslatorControllerState controllerState)
        {
            StringBuilder reportTextBuilder = new StringBuilder();
            ReportDataStructureChanges(reportTextBuilder, newItems, deletedItems);
            // Entries keyed by a position ID are rule changes; null-keyed entries are treated as
            // global custom bucket changes below.
            var mappingTreeChanges = changedItems.Where(item => item.Key.HasValue);
            // IsChangedSynchronizationItem is true when all three lists are empty; All is also
            // true when there are no rule entries, so both cases print the "no changes" line.
            if (mappingTreeChanges.All(item => IsChangedSynchronizationItem(item.Value)))
            {
                reportTextBuilder.AppendLine("No changes in Mapping Tree found.");
            }
            else
            {
                foreach (var item in mappingTreeChanges)
                {
                    if (!IsChangedSynchronizationItem(item.Value))
                    {
                        var positionID = item.Key.Value;
                        // The position is looked up in the full controller state; when it is not
                        // found, the section gets a bare "Warning:" header.
                        var position = controllerState.StateDO.WorkingPositions.Where(o => o.ID == positionID).FirstOrDefault();
                        if (position == null)
                        {
                            reportTextBuilder.Append("Warning").Append(":").Append(Environment.NewLine);
                        }
                        else if (position.Description == string.Empty)
                        {
                            reportTextBuilder.Append(string.Format("Empty Rule Name (ModelType - {0})", PostionTypeProxy.Instance.GetPostionTypeByID(position.TypeID))).Append(":").Append(Environment.NewLine);
                        }
                        else
                        {
                            reportTextBuilder.Append(string.Format("Rule Name: {0} (ModelType - {1})", position.Description, PostionTypeProxy.Instance.GetPostionTypeByID(position.TypeID))).Append(":").Append(Environment.NewLine);
                        }
                        WriteChangedSynchronizationItems(item.Value, reportTextBuilder);
                    }
                }
            }
            // Except removes the rule entries, leaving the null-keyed ones.
            var gobalCustomBuckettChanges = changedItems.Except(mappingTreeChanges);
            if (gobalCustomBuckettChanges.Count() != 0)
            {
                reportTextBuilder.AppendLine("Global custom buckets mappings(deleted in brackets):");
                foreach (var item in gobalCustomBuckettChanges)
                {
                    WriteChangedSynchronizationItems(item.Value, reportTextBuilder);
                }
            }
            return reportTextBuilder.ToString();

        }

        private static void ReportDataStructureChanges(StringBuilder reportTextBuilder, List<string> newItems, List<string> deletedItems)
        {
            // A null or empty list writes no section at all, including no heading.
            if (newItems != null && newItems.Count > 0)
            {
                reportTextBuilder.AppendLine("New Items:");
                newItems.ForEach(item=>
                {
                    reportTextBuilder.Append("\t").AppendLine(item);
                });
                reportTextBuilder.Append(Environment.NewLine);
            }
            if (deletedItems != null && deletedItems.Count > 0)
            {
                reportTextBuilder.AppendLine("Deleted Items:");
                deletedItems.ForEach(item =>
                {
                    reportTextBuilder.Append("\t").AppendLine(item);
                });
                reportTextBuilder.Append(Environment.NewLine);
            }

        }

        public static void SaveReportToFile(RSTranslatorControllerState controllerState, string report)
        {
            var saveFileDialog = new SaveFileDialog();
            saveFileDialog.Filter = "Text Files|*.txt|All Files|*.*";
            saveFileDialog.DefaultExt = "txt";
            saveFileDialog.FileName = "report";

            InitialDirectoryHelper.ApplyInitialDirectoryFromFileName(saveFileDialog, saveFileDialog.FileName, controllerState);

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                string fullPath = saveFileDialog.FileName;
                // WriteAllText replaces any existing file at the chosen path.
                File.WriteAllText(fullPath, report);
                MessageBox.Show(string.Format("Report was sucessfully exported to {0}", fullPath), "Success");
            }
        }

        private static void WriteList(List<string> list, string capture, StringBuilder textForClipboard)
        {
            // The caption is written only for a non-empty list; items go two tabs deep under a
            // one-tab caption.
            if (list.Count != 0)
            {
                textForClipboard.Append(Environment.NewLine).Append(capture).Append(Environment.NewLine).Append(Environment.NewLine);
            }
            foreach (var item in list)
            {
                textForClipboard.Append("\t\t").Append(item).Append(Environment.NewLine);
            }
        }

        private static void WriteChangedSynchronizationItems(ChangedSynchronizationItems items, StringBuilder textForClipboard)
        {
            WriteList(items.AddedItemsList, "\tAdded Items:", textForClipboard);
            WriteList(items.UpdatedItemsList, "\tUpdated Items:", textForClipboard);
            WriteList(items.DeletedItemsList, "\tDeleted Items:", textForClipboard);
            // The separator is written even when all three lists are empty, as can happen for
            // global custom bucket entries.
            textForClipboard.Append(Environment.NewLine);
            textForClipboard.Append("-------------------------------------------------------------------------------------------------------------");
            textForClipboard.Append(Environment.NewLine).Append(Environment.NewLine);
        }

        private static bool IsChangedSynchronizationItem(ChangedSynchronizationItems item)
        {
            // True means nothing changed: all three lists are empty.
            return item.AddedItemsList.Count == 0 && item.UpdatedItemsList.Count == 0 && item.DeletedItemsList.Count == 0;
        }
    }
}
