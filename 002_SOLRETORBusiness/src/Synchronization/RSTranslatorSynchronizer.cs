/*
 * Synchronizes the mapping tree items stored in the controller state with the positions tree from
 * each layer's RML schema configuration, and records what it changed for each working position.
 * Synchronize stores the state, layer manager and delete flag. PerformSynchronization then walks
 * every working position of every layer and matches each configured node to the existing rows by
 * XSLT path. Matched rows get their flags copied from the configuration. Missing nodes are
 * inserted under the nearest existing ancestor. When the delete flag is set, rows whose paths are
 * no longer configured are deleted. Added, updated and deleted paths are gathered in three shared
 * lists, packed per position into changedItems, and then cleared.
 */
using SOLRETOR.Business.StateLayers;
using SOLRETOR.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLRETOR.Business.Synchronization {
	public class RSTranslatorSynchronizer {
		public delegate void SyncronizationStartedHandler(int totalSteps);

		public delegate void SyncronizationProgressHandler(int currentStep);

		/// <summary>
		/// When true, rows and whole positions no longer present in the configuration are deleted;
		/// when false, nothing is deleted and nothing is reported as deleted.
		/// </summary>
		private bool deleteFlag;
		public event SyncronizationStartedHandler SynchronizationStarted;
		public event SyncronizationStartedHandler SynchronizationProgress;

		/// <summary>
		/// These lists collect messages for the position currently being processed and are cleared
		/// after each position is packed into changedItems.
		/// </summary>
		private List<string> addedItemsList;
		private List<string> updatedItemsList;
		private List<string> deletedItemsList;

		public RSTranslatorControllerState controllerState { get; private set; }
		public RSTranslatorLayerManager layerManager { get; private set; }
		/// <summary>
		/// Keyed by working position ID and rebuilt on every PerformSynchronization run.
		/// </summary>
		public Dictionary<int, ChangedSynchronizationItems> changedItems { get; private set; }

		public RSTranslatorSynchronizer() {
			changedItems = new Dictionary<int, ChangedSynchronizationItems>();
			addedItemsList = new List<string>();
			updatedItemsList = new List<string>();
			deletedItemsList = new List<string>();
			changedItems.Clear();
		}

		/// <summary>
		/// Copies the current results into a list with nullable keys, in the dictionary's
		/// enumeration order; the ChangedSynchronizationItems values are the same instances that
		/// changedItems holds.
		/// </summary>
		public List<KeyValuePair<int?, ChangedSynchronizationItems>> GetChangedItemsAsList() {
			List<KeyValuePair<int?, ChangedSynchronizationItems>> tmp = new List<KeyValuePair<int?, ChangedSynchronizationItems>>();
			foreach (var value in changedItems) {
				tmp.Add(new KeyValuePair<int?, ChangedSynchronizationItems>(value.Key, value.Value));
			}

			return tmp;
		}

		public void Synchronize(RSTranslatorControllerState controllerState, bool deleteNewProjItems, RSTranslatorLayerManager layerMnanager) {
			this.layerManager = layerMnanager;
			this.controllerState = controllerState;
			this.deleteFlag = deleteNewProjItems;

			// Clear is called on every result object from the previous run before the dictionary
			// is replaced, so objects a caller still holds from an earlier GetChangedItemsAsList
			// are the same instances that receive this call.
			foreach (var item in changedItems.Values) {
				addedItemsList.Clear();
				updatedItemsList.Clear();
				deletedItemsList.Clear();

				item.Clear();
			}

			PerformSynchronization();
		}

		private void PerformSynchronization() {
			// The total counts all working positions in the state, while the progress counter
			// below restarts at zero for each layer.
			OnSynchronizationStarted(controllerState.StateDO.WorkingPositions.Count);
			changedItems = new Dictionary<int, ChangedSynchronizationItems>();

			foreach (StateLayer layer in layerManager) {
				List<int> positionsToDelete = new List<int>();
				int progressCounter = 0;

				foreach (RSTranslatorControllerStateDO.WorkingPositionsRow workingPosition in layer.GetPositions()) {
					List<RSTranslatorControllerStateDO.MappingTreeItemsRow> mappingTreeItems = layer.GetMappingTreeItemsByPositionID(workingPosition.ID);
					int positionID = workingPosition.ID;
					Dictionary<string, List<RSTranslatorControllerStateDO.MappingTreeItemsRow>> xsltPathsFromProject
						= layer.GetXSLTPathToMappingTreeItemRowsList(mappingTreeItems.ToList());
					RSTranslatorControllerStateDO.MappingTreeItemsRow tmpMappingTreeRootItemRow
						= controllerState.GetMappingTreeRootItem(layer, positionID);
					Dictionary<string, List<RSTranslatorControllerStateDO.MappingTreeItemsRow>> mappingTreeItemsDictionary = null;

					// With deletion on, this starts as a copy of every existing path; each path
					// matched by the configuration is removed, so the paths left at the end are
					// the ones to delete. Paths added during the run go only into
					// xsltPathsFromProject, so they are never deleted. With deletion off it stays
					// null, and every later use is guarded by deleteFlag.
					if (deleteFlag) {
						mappingTreeItemsDictionary = new Dictionary<string, List<RSTranslatorControllerStateDO.MappingTreeItemsRow>>(xsltPathsFromProject);
					}

					List<RMLPositionTreeNode> configItemsByPositionName = null;
					PositionType positionType = PostionTypeProxy.Instance.GetPostionTypeByID(workingPosition.TypeID);
					string positionName = string.Empty;
					// An unknown position type leaves the name empty, and that empty name is what
					// gets looked up in the positions tree.
					if (positionType != null) {
						positionName = layer.RMLSchemaData.RMLSchemaConfiguration.GetPositionName(positionType);
					}

					configItemsByPositionName = layer.RMLSchemaData.PositionsTree.GetPositionsListByPositionName(positionName);
					int positionsToDeleteID = 0;
					bool wholePositionToDelete = false;
					// No configured nodes for this position name marks the whole working position
					// for removal, and no per-node matching is done.
					if (configItemsByPositionName == null) {
						positionsToDeleteID = workingPosition.ID;
						wholePositionToDelete = true;
					} else {
						foreach (var node in RMLPositionTreeNode.BuildXSLTPathSchema(configItemsByPositionName)) {
							if (xsltPathsFromProject.ContainsKey(node.Value)) {
								UpdateInnerFields(layer, node.Key, xsltPathsFromProject[node.Value], node.Value, true);
								if (deleteFlag) {
									mappingTreeItemsDictionary.Remove(node.Value);
								}
							} else {
								// A root config node with no matching path and a known position
								// type is neither inserted nor added. When deleting, rows with a
								// null ParentID are also dropped from the deletion candidates, so
								// the existing root rows are kept.
								bool parentIsNotRoot = node.Key.ParentID != null;
								if (!parentIsNotRoot && PostionTypeProxy.Instance.GetPostionTypeByID(workingPosition.TypeID) != null) {
									if (deleteFlag) {
										mappingTreeItemsDictionary = RemoveRootPositionFromPathsList(mappingTreeItemsDictionary);
									}
								} else {
									// The new item is inserted once under each row found at the
									// nearest existing ancestor path, so a config node whose
									// parent path maps to two rows produces two new subtrees.
									List<RSTranslatorControllerStateDO.MappingTreeItemsRow> tmpParents = DetermineParentsForNewItem(xsltPathsFromProject, node.Value, positionID, tmpMappingTreeRootItemRow);
									foreach (var item in tmpParents) {
										AddNewMappingTreeItem(layer, node.Key, positionID, configItemsByPositionName, item.ID, xsltPathsFromProject);
									}
								}
							}
						}
					}

					progressCounter++;
					OnSynchronizationProgress(progressCounter);
					if (deleteFlag) {
						if (wholePositionToDelete) {
							deletedItemsList.Add(string.Format("Item with Position ID {0}, which isn't more present in the Configuration", positionsToDeleteID));
						} else {
							foreach (KeyValuePair<string, List<RSTranslatorControllerStateDO.MappingTreeItemsRow>> pair in mappingTreeItemsDictionary) {
								deletedItemsList.Add(CombineLayerNameAndPath(layer, pair.Key));
								foreach (RSTranslatorControllerStateDO.MappingTreeItemsRow row in pair.Value) {
									controllerState.DeleteTreeNode(layer, row.WorkingPositionID, row.ID);
								}
							}
						}
					}

					// Dictionary.Add throws if the same working position ID appears twice,
					// including across layers, because changedItems spans the whole run.
					ChangedSynchronizationItems changesToWorkingPosition = new ChangedSynchronizationItems(addedItemsList, updatedItemsList, deletedItemsList);
					changedItems.Add(workingPosition.ID, changesToWorkingPosition);

					if (deleteFlag && wholePositionToDelete) {
						positionsToDelete.Add(positionsToDeleteID);
					}

					addedItemsList.Clear();
					updatedItemsList.Clear();
					deletedItemsList.Clear();
				}

				// Whole positions are only collected during the loop and are deleted after all
				// positions of the layer have been visited.
				positionsToDelete.ForEach(positionID => layer.DeletePosition(positionID));
			}
		}

		/// <summary>
		/// Returns a new dictionary holding only rows with a non-null ParentID, and it drops any
		/// path left with no rows; the input dictionary is not changed.
		/// </summary>
		private Dictionary<string, List<RSTranslatorControllerStateDO.MappingTreeItemsRow>> RemoveRootPositionFromPathsList(Dictionary<string, List<RSTranslatorControllerStateDO.MappingTreeItemsRow>> pathsList) {
			Dictionary<string, List<RSTranslatorControllerStateDO.MappingTreeItemsRow>> resultPaths = new Dictionary<string, List<RSTranslatorControllerStateDO.MappingTreeItemsRow>>();
			foreach (var pair in pathsList) {
				List<RSTranslatorControllerStateDO.MappingTreeItemsRow> tmp = new List<RSTranslatorControllerStateDO.MappingTreeItemsRow>();
				foreach (var row in pair.Value) {
					if (!row.IsParentIDNull()) {
						tmp.Add(row);
					}
				}

				if (tmp.Count > 0) {
					resultPaths.Add(pair.Key, tmp);
				}
			}

			return resultPaths;
		}

		/// <summary>
		/// Strips the last '/' segment until the remaining path exists in the project. For example,
		/// "A/B/C" tries "A/B", then "A". If "A" is also missing, LastIndexOf returns -1, the loop
		/// stops, and the single root row is returned instead.
		/// </summary>
		private List<RSTranslatorControllerStateDO.MappingTreeItemsRow> DetermineParentsForNewItem(
			Dictionary<string, List<RSTranslatorControllerStateDO.MappingTreeItemsRow>> xsltPathsFromProject,
			string xsltPathToNewNode, int workingPositionID, RSTranslatorControllerStateDO.MappingTreeItemsRow rootItemRow) {

			string tmpPath = xsltPathToNewNode;

			do {
				int index = tmpPath.LastIndexOf('/');
				if (index == -1) {
					break;
				}

				tmpPath = tmpPath.Substring(0, index);
			} while (!xsltPathsFromProject.ContainsKey(tmpPath));

			if (xsltPathsFromProject.ContainsKey(tmpPath)) {
				return xsltPathsFromProject[tmpPath];
			} else {
				return new List<RSTranslatorControllerStateDO.MappingTreeItemsRow> { rootItemRow };
			}
		}

		/// <summary>
		/// Builds the path for a node as "parent/NodeType", recurses into the config children
		/// first, and then adds the node itself. Children therefore enter the dictionary before
		/// their parent.
		/// </summary>
		private void BuildXSLTPathSchemaRecursive(
			List<RMLPositionTreeNode> configItemsByPositionName,
			Dictionary<RMLPositionTreeNode, string> dictionary,
			RMLPositionTreeNode node,
			string upperName) {

			var tmp = string.IsNullOrEmpty(upperName) ? node.NodeType : $"{upperName}/{node.NodeType}";

			var tmpID = node.ID;

			foreach (RMLPositionTreeNode item in configItemsByPositionName.Where(item => (item.ParentID == tmpID))) {
				BuildXSLTPathSchemaRecursive(configItemsByPositionName, dictionary, item, tmp);
			}

			dictionary.Add(node, tmp);
		}

		/// <summary>
		/// Inserts the row, fixes its position among its siblings, and then reads back the row's
		/// real XSLT path. The new row is registered in xsltPathsFromProject, so a config node with
		/// the same path that is reached later is treated as existing and updated rather than
		/// inserted again.
		/// </summary>
		private void AddNewMappingTreeItem(StateLayer layer, RMLPositionTreeNode configRow, int workingPositionID,
			List<RMLPositionTreeNode> configPositions, int parentID,
			Dictionary<string, List<RSTranslatorControllerStateDO.MappingTreeItemsRow>> xsltPathsFromProject) {

			RSTranslatorControllerStateDO.MappingTreeItemsRow newItemRow = layer.InsertMappingTreeNode(configRow, workingPositionID, parentID);
			layer.RecalculateInsertedMappingTreeNodePosition(newItemRow, configRow, configPositions);
			string xsltPath = layer.GetXSLTPathToMappingTreeItemRow(workingPositionID, newItemRow);

			this.addedItemsList.Add(CombineLayerNameAndPath(layer, xsltPath));

			if (!xsltPathsFromProject.ContainsKey(xsltPath)) {
				xsltPathsFromProject.Add(xsltPath, new List<RSTranslatorControllerStateDO.MappingTreeItemsRow>());
			}

			xsltPathsFromProject[xsltPath].Add(newItemRow);

			// Passes false so that a freshly added row is not also reported as updated.
			UpdateInnerFields(layer, configRow, xsltPathsFromProject[xsltPath], xsltPath, false);

			// Recurses over the config children of this node, with the new row as parent, so the
			// whole configured subtree is created.
			foreach (RMLPositionTreeNode item in configPositions.Where(item => (item.ParentID == configRow.ID))) {
				AddNewMappingTreeItem(layer, item, workingPositionID, configPositions, newItemRow.ID, xsltPathsFromProject);
			}
		}

		/// <summary>
		/// Copies each configured flag onto every row in the list and marks the row as changed when
		/// any value differs. Nullable columns count as false when null. A null ValidationLevel
		/// always triggers an update. The path is reported once for each changed row, so two
		/// changed rows on one path give two identical entries.
		/// </summary>
		private void UpdateInnerFields(StateLayer layer, RMLPositionTreeNode source, List<RSTranslatorControllerStateDO.MappingTreeItemsRow> targetList,
			string itemXSLTPath, bool needToAddToUpdatedList) {
			foreach (RSTranslatorControllerStateDO.MappingTreeItemsRow row in targetList) {
				bool shouldUpdate = false;
				if (source.IsObligatory != row.IsObligatory) {
					row.IsObligatory = source.IsObligatory;
					shouldUpdate = true;
				}

				if (source.IsUsedForMapping != row.IsUsedForMapping) {
					row.IsUsedForMapping = source.IsUsedForMapping;
					shouldUpdate = true;
				}

				if (source.TalsaVelRecommended != row.TalsaVelRecommended) {
					row.TalsaVelRecommended = source.TalsaVelRecommended;
					shouldUpdate = true;
				}

				if (source.IsMultipleInstances != row.IsMultipleInstances) {
					row.IsMultipleInstances = source.IsMultipleInstances;
					shouldUpdate = true;
				}

				if (source.IsRequireExpansion != row.IsRequireExpansion) {
					row.IsRequireExpansion = source.IsRequireExpansion;
					shouldUpdate = true;
				}

				// Unlike the other flags, this one comes from the controller state's unary group
				// lookup rather than from the config node.
				bool isInUnaryGroup = (controllerState.GetUnaryPositionGroup(layer, row) != null);
				if (isInUnaryGroup != row.IsInUnaryGroup) {
					row.IsInUnaryGroup = isInUnaryGroup;
					shouldUpdate = true;
				}

				if (source.IsUnary != row.IsUnary) {
					row.IsUnary = source.IsUnary;
					shouldUpdate = true;
				}

				if (source.IsRestricted != row.IsRestricted) {
					row.IsRestricted = source.IsRestricted;
					shouldUpdate = true;
				}

				if (source.TestModeConstant != row.TestModeConstant) {
					row.TestModeConstant = source.TestModeConstant;
					shouldUpdate = true;
				}

				bool isApplyMappingToAll = !row.IsIsApplyMappingToAllNull() && row.IsApplyMappingToAll;
				if (source.IsApplyMappingToAll != isApplyMappingToAll) {
					row.IsApplyMappingToAll = source.IsApplyMappingToAll;
					shouldUpdate = true;
				}

				bool isBelongToParent = !row.IsIsBelongToParentNull() && row.IsBelongToParent;
				if (source.IsBelongToParent != isBelongToParent) {
					row.IsBelongToParent = source.IsBelongToParent;
					shouldUpdate = true;
				}

				bool hasDependencyRule = !row.IsHasDependencyRuleNull() && row.HasDependencyRule;
				if (source.HasDependencyRule != hasDependencyRule) {
					row.HasDependencyRule = source.HasDependencyRule;
					shouldUpdate = true;
				}

				bool isVisible = !row.IsIsVisibleNull() && row.IsVisible;
				if (source.IsVisible != isVisible) {
					row.IsVisible = source.IsVisible;
					shouldUpdate = true;
				}

				if (row.IsValidationLevelNull() || row.ValidationLevel != (int)source.ValidationLevel) {
					row.ValidationLevel = (int)source.ValidationLevel;
					shouldUpdate = true;
				}

				if (shouldUpdate && needToAddToUpdatedList) {
					this.updatedItemsList.Add(CombineLayerNameAndPath(layer, itemXSLTPath));
				}
			}
		}


		private void OnSynchronizationStarted(int totalSteps) {
			if (SynchronizationStarted != null) {
				SynchronizationStarted(totalSteps);
			}
		}

		private void OnSynchronizationProgress(int currentStep) {
			if (SynchronizationProgress != null) {
				SynchronizationProgress(currentStep);
			}
		}

		/// <summary>
		/// For example, a layer with display name "L1" and path "A/B" gives "L1/A/B".
		/// </summary>
		private string CombineLayerNameAndPath(StateLayer layer, string path) {
			return $"{layer.GetLayerDisplayName()}/{path}";
		}
	}
}
