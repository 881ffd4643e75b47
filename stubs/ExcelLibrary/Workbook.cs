// Stand-in for ExcelLibrary.SpreadSheet (ExcelLibrary is served by no registry): a workbook loaded
// from a file, its worksheets and their cells by zero-based row and column, with the cell values
// as they are stored. Only the members SOLRETOR calls; the reading is done by ExcelDataReader,
// which reads .xls and .xlsx files alike.
using System;
using System.Collections.Generic;
using System.IO;
using ExcelDataReader;

namespace ExcelLibrary.SpreadSheet
{
    public class Workbook
    {
        public List<Worksheet> Worksheets = new List<Worksheet>();

        /// <summary>
        /// Reads every worksheet of the file. A date cell reads as its Excel serial number, as it
        /// is stored in the sheet.
        /// </summary>
        public static Workbook Load(string file)
        {
            Workbook workbook = new Workbook();
            using (FileStream stream = File.Open(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream))
            {
                do
                {
                    Worksheet worksheet = new Worksheet(reader.Name);
                    int row = 0;
                    while (reader.Read())
                    {
                        for (int col = 0; col < reader.FieldCount; col++)
                        {
                            object value = reader.GetValue(col);
                            if (value is DateTime)
                                value = ((DateTime)value).ToOADate();
                            if (value != null)
                                worksheet.Cells[row, col] = new Cell(value);
                        }
                        row++;
                    }
                    workbook.Worksheets.Add(worksheet);
                } while (reader.NextResult());
            }
            return workbook;
        }
    }

    public class Worksheet
    {
        public Worksheet(string name)
        {
            Name = name;
            Cells = new CellCollection();
        }

        public string Name { get; set; }

        public CellCollection Cells { get; private set; }
    }

    public class CellCollection
    {
        private readonly Dictionary<KeyValuePair<int, int>, Cell> cells = new Dictionary<KeyValuePair<int, int>, Cell>();

        /// <summary>
        /// A cell that holds nothing reads as an empty cell (Value null).
        /// </summary>
        public Cell this[int row, int col]
        {
            get
            {
                Cell cell;
                return cells.TryGetValue(new KeyValuePair<int, int>(row, col), out cell) ? cell : Cell.EmptyCell;
            }
            set
            {
                cells[new KeyValuePair<int, int>(row, col)] = value;
            }
        }
    }

    public class Cell
    {
        public static readonly Cell EmptyCell = new Cell(null);

        public Cell(object value)
        {
            Value = value;
        }

        public object Value { get; set; }
    }
}
