/*
 * Previews source data rows for the active layer. The layer-changed handler builds a mapping-info
 * string and rebinds. Binding stores that string, takes column names and a row limit, then calls
 * the base binding, which calls InitPreviewDataAndColumnNames to fill previewData.
 */
using System;
using SOLRETOR.Business;
using SOLRETOR.Business.Configuration;
using SOLRETOR.Business.Query;
using SOLRETOR.Data.Enums;
using SOLRETOR.Presentation.SynoLin.Forms;
using WeifenLuo.WinFormsUI.Docking;

namespace RSTranslator.Forms.FloatingDockContents
{
	public class SourceDataSchemeDockContent : DataTableDockContentBase
	{
		/// <summary>
		/// Mapping info passed to the data provider; it must be set before binding because the
		/// preview load reads it.
		/// </summary>
		private string positionTypeXmlPresentation;

		public SourceDataSchemeDockContent(SynoLinMDIChildForm childForm, RSTranslatorLayerManager layerManager)
			: base(childForm, layerManager)
		{
			Text = "Source Data";
			layerManager.LayerChangedEvent += OnLayerChanged;
		}

		private void OnLayerChanged(object sender, EventArgs e)
		{
			var mappingInfo = childForm.Controller.ControllerState.GenerateMappingInfoToString(layerManager, MappingGeneratorType.RSTranslator);
			BindSourceDataSchemaAsync(mappingInfo);
		}

		//[Bugfix] #11640 - Các thông tin được gen ra, sử bảng attribute/feature mapping
		public void BindSourceDataSchemaAsync(string info)
		{
			positionTypeXmlPresentation = info;
			columnNames = GetActiveStateLayer().InputDataStorage.GetColumnNames();
			rowsLimit = GetConfiguration().RowsLimitForSourceDataScheme;
			BindSourceDataSchemaAsyncImpl();
		}

		//[Bugfix] #7688 - Dòng đầu tiên được hiển thị trong preview pane khi chọn bảng nguồn trong map tree.
		public void OnTreeMappingSelectionChanged()
		{
			// A value of -1 means no row is displayed, so row 0 is not assigned on an empty grid.
			if (dataGridView.FirstDisplayedScrollingRowIndex == -1)
			{
				return;
			}
			dataGridView.FirstDisplayedScrollingRowIndex = 0;
			dataGridView.FirstDisplayedScrollingColumnIndex = 0;
			dataGridView.Update();
		}

		protected override void InitPreviewDataAndColumnNames()
		{
			using (var dataProvider = new SourceDataProvider(GetActiveStateLayer(), RSTranslatorConfiguration.Instance.EnableSourceFiltering))
			{
				// The provider reports failures through errorMessageFromDataProvider, passed by
				// reference, and is disposed after the table is read.
				previewData = dataProvider.GetSourceTable(positionTypeXmlPresentation, columnNames, rowsLimit, ref errorMessageFromDataProvider);
			}
		}
	}
}
