/*
 * Wraps the typed mapping-file header data set with typed accessors for a single header row
 * (project name, file format version, post-processing flag), a per-layer configuration version
 * table and a project version history. The header row is created on first access, so the getters
 * and setters work even on an empty data set. Each method that changes a version table ends with
 * AcceptChanges, and every query skips rows marked Deleted. The data set is filled from and
 * written to XML streams.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using SOLRETOR.Data;
using SOLRETOR.Data.Enums;

namespace SOLRETOR.Business
{
	public class RSTranslatorMappingFileHeader
	{
		/// <summary>
		/// The second constructor keeps the given object rather than copying it, so changes made
		/// through this wrapper also appear in that object.
		/// </summary>
		public RSTranslatorMappingFileHeaderDO FileHeaderDO { get; private set; }

		#region Constructors
		public RSTranslatorMappingFileHeader()
		{
			FileHeaderDO = new RSTranslatorMappingFileHeaderDO();
		}

		public RSTranslatorMappingFileHeader( RSTranslatorMappingFileHeaderDO fileHeaderDO )
		{
			FileHeaderDO = fileHeaderDO;
		}
		#endregion

		#region fields API
		public String ProjectName
		{
			get
			{
				var row = GetFileHeaderRow();
				// A typed row property throws when its column holds DBNull, so the null check
				// comes first; an unset name reads as null.
				return row.IsNull( "ProjectName" ) ? null : row.ProjectName;
			}

			set
			{
				var row = GetFileHeaderRow();
				row.ProjectName = value;
			}
		}

		public MappingFileFormatVersionID FileVersionID
		{
			get
			{
				var row = GetFileHeaderRow();
				// An unset version reads as UNDEFINED rather than throwing.
				return row.IsNull( "FileVersionID" ) ? MappingFileFormatVersionID.UNDEFINED : (MappingFileFormatVersionID)row.FileVersionID;
			}

			set
			{
				var row = GetFileHeaderRow();
				row.FileVersionID = (int)value;
			}
		}

		public bool EnablePostProcessingRules
		{
			get
			{
				var row = GetFileHeaderRow();
				// An unset flag reads as false.
				return row.IsNull( "EnablePostPorcessingRules" ) ? false : row.EnablePostPorcessingRules;
			}

			set
			{
				var row = GetFileHeaderRow();
				row.EnablePostPorcessingRules = value;
			}
		}

		/// <summary>
		/// Deleted rows are filtered out because reading their fields throws.
		/// </summary>
		public int GetConfigurationVersionByLayerType( LayerType layerType )
		{
			var rows = from RSTranslatorMappingFileHeaderDO.ConfigurationVersionsRow row in FileHeaderDO.ConfigurationVersions
					   where row.RowState != DataRowState.Deleted && row.LayerType == ( int )layerType
					   select row;

			// With no row for the layer, FirstOrDefault gives the default int value.
			return rows.Select( row => row.ConfigurationVersion ).FirstOrDefault();
		}

		/// <summary>
		/// Updates the layer's row when one exists and adds it otherwise, so each layer type keeps
		/// a single row.
		/// </summary>
		public void SetConfigurationVersionByLayerType( LayerType layerType, int version )
		{
			var rows = from RSTranslatorMappingFileHeaderDO.ConfigurationVersionsRow row in FileHeaderDO.ConfigurationVersions
					   where row.RowState != DataRowState.Deleted && row.LayerType == ( int )layerType
					   select row;

			if( rows.Count() == 0 )
			{
				var newRow = FileHeaderDO.ConfigurationVersions.NewConfigurationVersionsRow();
				newRow.LayerType = ( int )layerType;
				newRow.ConfigurationVersion = version;
				FileHeaderDO.ConfigurationVersions.AddConfigurationVersionsRow( newRow );
			}
			else
			{
				var row = rows.First();
				row.ConfigurationVersion = version;
			}

			// Marks the table's rows as unchanged right away, so no pending edits are left for the
			// data set to track.
			FileHeaderDO.ConfigurationVersions.AcceptChanges();
		}
		#endregion

		/// <summary>
		/// Also removes the header row; the next property access creates a new empty one.
		/// </summary>
		public void Clear()
		{
			FileHeaderDO.Clear();
		}

		#region project versions
		/// <summary>
		/// The result is sorted by version number, highest first, which GetLastProjectVersion
		/// relies on.
		/// </summary>
		public List<ProjectVersionDescriptor> GetListOfProjectVersions()
		{
			var items = from RSTranslatorMappingFileHeaderDO.ProjectVersionsRow row in FileHeaderDO.ProjectVersions
						where row.RowState != DataRowState.Deleted
						select new { helpItem = row, retItem = new ProjectVersionDescriptor
							{
								Version = row.VersionNumber, 
								Description = row.Description,
								Date = row.Date,
								UserName = row.UserName
							} };

			return ( from a in items orderby a.retItem.Version descending select a.retItem ).ToList();
		}

		/// <summary>
		/// Returns null when there is no history, and the highest-numbered entry otherwise.
		/// </summary>
		public ProjectVersionDescriptor GetLastProjectVersion()
		{
			var items = GetListOfProjectVersions();

			return items.Count == 0 ? null : items.First();
		}



		/// <summary>
		/// Numbers continue from the highest one: with versions 1, 2 and 5 present the new row gets
		/// 6, and with none it gets 1.
		/// </summary>
		public void AddNewProjectVersion( string description, string userName )
		{
			int version = 1;
			var lastVersion = GetLastProjectVersion();
			if( lastVersion != null )
			{
				version = lastVersion.Version + 1;
			}

			var row = FileHeaderDO.ProjectVersions.NewProjectVersionsRow();
			row.Description = description;
			row.Date = DateTime.Now;
			row.UserName = userName;
			row.VersionNumber = version;

			FileHeaderDO.ProjectVersions.AddProjectVersionsRow( row );
			FileHeaderDO.ProjectVersions.AcceptChanges();
		}

		/// <summary>
		/// Version numbers are copied as they are and existing rows are kept, so numbers already
		/// present here can end up twice.
		/// </summary>
		public void ImportProjectVersions( RSTranslatorMappingFileHeader source )
		{
			var versions = source.GetListOfProjectVersions();

			foreach( var version in versions )
			{
				var row = FileHeaderDO.ProjectVersions.NewProjectVersionsRow();
				row.VersionNumber = version.Version;
				row.Description = version.Description;
				row.Date = version.Date;
				row.UserName = version.UserName;

				FileHeaderDO.ProjectVersions.AddProjectVersionsRow( row );
			}

			FileHeaderDO.ProjectVersions.AcceptChanges();
		}
		#endregion

		#region IO operations
		/// <summary>
		/// ReadXml adds the rows it reads to the tables already present; call Clear first to
		/// replace the contents.
		/// </summary>
		public void LoadFromStream( Stream inputStream )
		{
			FileHeaderDO.ReadXml( inputStream, XmlReadMode.Fragment );
		}

		public void SaveToStream( Stream outputStream )
		{
			FileHeaderDO.WriteXml( outputStream );
		}
		#endregion

		#region private members
		/// <summary>
		/// Returns the single header row, creating and accepting it when the table is empty, so
		/// callers always get a row.
		/// </summary>
		private RSTranslatorMappingFileHeaderDO.FileHeaderRow GetFileHeaderRow()
		{
			// If there is no row in the table, add new one.
			if( FileHeaderDO.FileHeader.Rows.Count == 0 )
			{
				var newFileHeaderRow = FileHeaderDO.FileHeader.NewFileHeaderRow();
				FileHeaderDO.FileHeader.AddFileHeaderRow( newFileHeaderRow );
				FileHeaderDO.FileHeader.AcceptChanges();
			}

			return FileHeaderDO.FileHeader.First();
		}
		#endregion
	}
}
