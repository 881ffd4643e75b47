/*
 * Declares the callback signatures through which the translator's controller state reports changes
 * in positions, source columns, the mapping tree, filters, output files, calculated fields,
 * undo/redo availability and translation progress. The holder class has only nested delegate
 * types, with no events or state of its own, so listeners and raisers only share these signatures.
 * ProjectStateChangedEventArgs carries a snapshot of the project's name and of which project
 * commands are available, and is passed through ProjectStateChangedHandler.
 */
using System;

using SOLRETOR.Data;
using SOLRETOR.Business.StateLayers;

namespace SOLRETOR.Business
{
    /// <summary>
    /// Serves only as a container for the nested delegate types; it has no members that can be
    /// called.
    /// </summary>
    public class RSTranslatorControllerStateEvents
    {
        public delegate void PositionsListChangedHanlder();
        public delegate void PositionsListItemChangedHanlder(RSTranslatorControllerStateDO.WorkingPositionsRow positionsListItem);
        public delegate void SourceColumnsListChangedHanlder();
        /// <summary>
        /// The flag tells the receiver whether the rebuilt mapping tree should also be expanded.
        /// </summary>
        public delegate void MappingTreeChangedHandler(bool needExpandMappingTree);
        public delegate void MappingTreeItemMappingChangedHandler(RSTranslatorControllerStateDO.MappingTreeItemsRow mappingItem);
        public delegate void ActiveMappingTreeItemChangedHandler(RSTranslatorControllerStateDO.MappingTreeItemsRow mappingItem);
        public delegate void OutputFilesChangedHandler();
        public delegate void FilterExpressionChangedHandler(RSTranslatorControllerStateDO.FilterExpressionsRow expression);
        public delegate void FilteringListChangedHandler();
        public delegate void FilteringListItemChangedHandler(RSTranslatorControllerStateDO.FilterExpressionItemsRow filteringItem);
        public delegate void FilterExpressionListChangedHandler();
        public delegate void CalculatedFieldsChangedHandler();

        public delegate void UndoRedoAvailabilityChangedHandler();
        public delegate void GlobalFiltersMappingChangedHandler();

        public delegate void CustomBucketsItemTreeMappingChangedHandler();

        /// <summary>
        /// The whole project status arrives as one argument object, so new flags can be added
        /// without changing this signature.
        /// </summary>
        public delegate void ProjectStateChangedHandler(ProjectStateChangedEventArgs eventArgs);

        public delegate void TranslationProcessHandler(String message);
    }

    /// <summary>
    /// All properties have private setters and are assigned only in the constructor, so a receiver
    /// cannot change the snapshot it is given.
    /// </summary>
    public class ProjectStateChangedEventArgs
    {
        /// <summary>
        /// The parameters are positional and the last one, the position type number, is stored in
        /// PositionTypeNumber.
        /// </summary>
        public ProjectStateChangedEventArgs(string projectName, bool isSaveAvailable, bool isSaveAsAvailable, bool isRenameAvailable, bool isProjectChanged, bool isViewResultsAvaible, int postitionTypeNumber)
        {
            ProjectName = projectName;
            IsSaveAvailable = isSaveAvailable;
            IsSaveAsAvailable = isSaveAsAvailable;
            IsRenameAvailable = isRenameAvailable;
            IsProjectChanged = isProjectChanged;
            IsViewResultsAvaible = isViewResultsAvaible;
            PositionTypeNumber = postitionTypeNumber;
        }

        public string ProjectName { get; private set; }

        public bool IsSaveAvailable { get; private set; }

        public bool IsSaveAsAvailable { get; private set; }

        public bool IsRenameAvailable { get; private set; }

        public bool IsProjectChanged { get; private set; }

        public bool IsViewResultsAvaible { get; private set; }

        public int PositionTypeNumber { get; private set; }
    }
}
