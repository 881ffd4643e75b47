/*
 * Keeps an ordered list of state layers, tracks which layer type is active and raises
 * LayerChangedEvent with the matching layer when that type changes. Layers must be added with
 * AddStateLayer before CreateNewMapping or any lookup by type, because lookups use First and an
 * empty match throws. CreateNewMapping walks every layer in order, rewrites its input settings,
 * clears and reloads its data, builds its columns, loads its RML schema from the global per-layer
 * settings, records the configuration version on the first layer's controller state and creates
 * default buckets. Enumeration hands the same list to StateLayerEnumerator rather than a copy.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;
using SOLRETOR.Business.Configuration;
using SOLRETOR.Business.StateLayers;
using SOLRETOR.Business.RMLSchema;
using SOLRETOR.Business.Query;

namespace SOLRETOR.Business
{
    /// <summary>
    /// Stores and process much information for every processed state through all layers
    /// </summary>
    public class RSTranslatorLayerManager : IEnumerable
    {
        /// <summary>
        /// Order of addition matters: the first layer added supplies the controller state used by
        /// CreateNewMapping.
        /// </summary>
        private List<StateLayer> layersList; // all processed state layers

        /// <summary>
        /// The event fires when active layer has been changed
        /// </summary>
        public event EventHandler<LayerChangedEventArgs> LayerChangedEvent;

        /// <summary>
        /// Starts as Holdings, so a layer of that type must exist before ActiveLayer is read.
        /// </summary>
        private LayerType activeLayerType = LayerType.Holdings; // Active layer type
        public LayerType ActiveLayerType
        {
            get { return this.activeLayerType; }
            set
            {
                // Assigning the value that is already active raises no event.
                if (this.activeLayerType != value)
                {
                    this.activeLayerType = value;
                    this.OnActiveLayerChanged(value);
                }
            }
        }

        /// <summary>
        /// Looked up on every read, so it reflects the current list; the read throws when no layer
        /// of the active type has been added.
        /// </summary>
        public StateLayer ActiveLayer
        {
            get { return GetStateLayerByType(activeLayerType); }
            private set { }
        }


        /// <summary>
        /// Each new manager calls the decorator factory initializer, so creating a manager has this
        /// side effect.
        /// </summary>
        public RSTranslatorLayerManager()
        {
            layersList = new List<StateLayer>();
            // Initialize Query Options
            DecoratorFactoryInitializer.InitializeFactory();
        }

        /// <summary>
        /// Duplicate types are not rejected; lookups by type then return the layer added first.
        /// </summary>
        public void AddStateLayer(StateLayer layer)
        {
            layersList.Add(layer);
        }

        public void CreateNewMapping(Dictionary<LayerType, CreateNewConfigurationData> newMappingData)
        {
            // The project name and rows limit come from the Holdings settings for every layer, not
            // from each layer's own settings.
            var configuration = RSTranslatorConfiguration.Instance[LayerType.Holdings];
            // Guards the First call below, which would throw on an empty list.
            if(layersList.Count == 0)
            {
                throw new Exception("Layers are not added to manager.");
            }
            
            // The project name is set once, on the first layer's controller state, before any
            // layer is processed.
            RSTranslatorControllerState controllerState = layersList.First().ControllerState;
            controllerState.ProjectName = configuration.DefaultProjectName;
            
            foreach (StateLayer layer in layersList) 
            {
                LayerType layerType = layer.LayerType;

                // The dictionary must hold an entry for every added layer's type, since a missing
                // key throws KeyNotFoundException and stops the loop partway.
                CreateNewConfigurationData newLayerConfiguration = newMappingData[layerType];
                RSTranslatorConfigurationSettings globalConfig = RSTranslatorConfiguration.Instance[layerType];

                var pathToInputData = newLayerConfiguration.PathToDataFile;
                // The empty table name is written to the layer configuration and passed to the
                // loader as well.
                string positionsTableName = string.Empty;
                int rowsLimit = configuration.RowsLimit;
                bool usingRelativePathes = layer.LayerConfiguration.IsPathToInputSourceFileRelative;

                layer.LayerConfiguration.InputSourceDataType = ConnectionParams.GetConnectionTypeName(newLayerConfiguration.DataSourceType);
                layer.LayerConfiguration.PositionsTableName = positionsTableName;
                layer.LayerConfiguration.RMLSchemaLoaderType = (int)RMLSchemaLoaderType.Custom;
                layer.LayerConfiguration.ConnectionString = pathToInputData;

                // State is cleared before loading so the new input data and columns replace those
                // of the previous mapping.
                layer.CleanupCurrentState();
                layer.LoadDataFromInputSource(new ConnectionParams(pathToInputData, newLayerConfiguration.DataSourceType), positionsTableName, rowsLimit, usingRelativePathes);
                // Create Columns List
                layer.CreateInputDataSetColumns(false);

                // The loader type and schema paths come from the global settings for this layer
                // type, not from the layer configuration set just above.
                BaseRMLSchemaLoader schemaLoader = RMLSchemeLoaderFactory.Instance.CreateRMLSchemeLoader(globalConfig.RMLLoaderType);
                layer.RMLSchemaData = schemaLoader.LoadRMLSchema(globalConfig.RMLSchemaConfigurationFileFullPath, globalConfig.RMLSchemaFileFullPath);

                // The version is recorded only after data and schema have loaded, so a throw
                // earlier leaves this layer's recorded version unchanged.
                controllerState.UpdateProjectConfigurationVersionToCurrentByType(layerType, layer.GetCurrentConfigurationVersion());
                layer.CreateDefaultCustomBuckets();
            }
        }


        #region IEnumerable interface implementation
        /// <summary>
        /// Operator to use enumeration by foreach
        /// </summary>
        public StateLayerEnumerator GetEnumerator()
        {
            // The enumerator holds the manager's own list, and MoveNext reads Count on each call,
            // so layers added during a foreach are also visited.
            return new StateLayerEnumerator(layersList);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        /// <summary>
        /// Copying the handler to a local before the null check keeps a listener that unsubscribes
        /// between the check and the call from causing a null invocation.
        /// </summary>
        protected virtual void OnActiveLayerChanged(LayerType activeLayerType)
        {
            EventHandler<LayerChangedEventArgs> ea = LayerChangedEvent;
            if (ea != null)
            {
                ea(this, new LayerChangedEventArgs(this.GetStateLayerByType(activeLayerType)));
            }
        }

        /// <summary>
        /// Returns the earliest added match; throws InvalidOperationException when no layer has
        /// that type.
        /// </summary>
        public StateLayer GetStateLayerByType(LayerType type)
        {
            return this.layersList.Where(item => item.LayerType == type).First();
        }

        /// <summary>
        /// Only each layer's input data and schema are cleared; the project name, active type and
        /// layer list stay as they are.
        /// </summary>
        public void CleanupCurrentState()
        {            

            foreach (StateLayer layer in layersList) 
            {			
				layer.InputDataStorage.Clear();
				layer.RMLSchemaData.Clear();
			}

        }


		/// <summary>
		/// Stops at the first outdated layer; with no layers it returns false.
		/// </summary>
		public bool IsConfigurationOutdated()
        {
			foreach (StateLayer layer in layersList) 
            {
				if( layer.IsConfigurationOutdated() )
					return true;
			}
			return false;
        }
    }

    #region enumarator implementation
    public class StateLayerEnumerator : IEnumerator
    {
        /// <summary>
        /// Refers to the same list object the manager owns.
        /// </summary>
        public List<StateLayer> layersList;

        // Enumerators are positioned before the first element
        // until the first MoveNext() call.
        int position = -1;

        public StateLayerEnumerator(List<StateLayer> layersList)
        {
            this.layersList = layersList;
        }

        public bool MoveNext()
        {
            position++;
            // Example: with 2 layers, the calls move the position to 0, 1 and 2 and return true,
            // true and false.
            return position.CompareTo(layersList.Count) < 0;
        }

        public void Reset()
        {
            position = -1;
        }

        object IEnumerator.Current
        {
            get
            {
                return Current;
            }
        }

        /// <summary>
        /// Valid only after MoveNext has returned true; otherwise the position is outside the list.
        /// </summary>
        public StateLayer Current
        {
            get
            {
                try
                {
                    return layersList[position];
                }
                catch (IndexOutOfRangeException)
                {
                    throw new InvalidOperationException();
                }
            }
        }
    }
    #endregion

    public class LayerChangedEventArgs : EventArgs
    {
        public LayerChangedEventArgs(StateLayer l)
        {
            SelectedLayer = l;
        }

		public StateLayer SelectedLayer { get; set; }
    }



    /// <summary>
    /// One entry of a project's version history, built by the mapping file header from its
    /// ProjectVersions rows.
    /// </summary>
    public class ProjectVersionDescriptor
	{
		public Int32 Version { get; set; }
		public String Description { get; set; }
		public String UserName { get; set; }
		public DateTime Date { get; set; }

		public override string ToString()
		{
			// The arguments are reordered by index: version 3 by user "u" with description "d"
			// prints as "#3 (date) by u: d".
			return string.Format( "#{0} ({1}) by {3}: {2}", Version, Date, Description, UserName );
		}
	}

}
