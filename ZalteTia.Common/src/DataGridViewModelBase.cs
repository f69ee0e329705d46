/*
 * Base view model for a paged, read-only grid shown by DataGridControl. The constructor builds
 * MainGrid and lets subclasses add columns. doStartRefresh runs doRefresh on a pool thread to
 * refill _dataList, then doRefreshManually puts the current page into MainGrid on the UI thread;
 * CanWait is false in between. The add, edit and delete commands call virtual hooks and refresh
 * only when a hook returns true. LoadedCommand runs doLoading and the first refresh once. Exports
 * turn the visible columns and all rows into text through each column's own binding.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ClosedXML.Excel;
using GalaSoft.MvvmLight.Command;
using Microsoft.Win32;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace ZalteTia.Common
{
    /// <summary>
    /// 表格视图模型的基类（主窗体直接使用，对话框中的表格用 DataGridWindowViewModelBase）：
    /// 表格、分页、增删改刷新、导出Excel/PDF、打印。界面是 CustomControl.DataGridControl。
    /// </summary>
    public abstract class DataGridViewModelBase : WindowViewModelBase
    {
        /// <summary>
        /// 全部行，doRefresh 填充，doRefreshManually 显示
        /// </summary>
        protected List<object> _dataList = new List<object>();

        /// <summary>
        /// 加载后是否自动刷新
        /// </summary>
        protected bool autoStart = true;

        /// <summary>
        /// Set on the first LoadedCommand run. WPF can raise Loaded again when the control
        /// re-enters the tree, and this flag stops doLoading and the automatic refresh from
        /// repeating.
        /// </summary>
        private bool loaded;
        private bool _addButtonVisibility = true;
        private bool _editButtonVisibility = true;
        private bool _deleteButtonVisibility = true;
        private bool _printButtonVisibility = true;
        private bool _canWait = true;
        /// <summary>
        /// It starts at 0, so a subclass that never sets ItemsCountPerPage shows every row on one
        /// page.
        /// </summary>
        private int _itemsCountPerPage;
        /// <summary>
        /// One-based. It is changed only by the page commands and clamped by doRefreshManually,
        /// since CurrentPage has no setter.
        /// </summary>
        private int _currentPage = 1;
        private bool _customeUserControlVisibility;
        private DataTemplate _customeDataTemplate;
        private RelayCommand _addCommand;
        private RelayCommand _editCommand;
        private RelayCommand _deleteCommand;
        private RelayCommand _refreshCommand;
        private RelayCommand _exportExcelCommand;
        private RelayCommand _exportPdfCommand;
        private RelayCommand _printCommand;
        private RelayCommand _previousPageCommand;
        private RelayCommand _nextPageCommand;
        private RelayCommand _loadedCommand;

        protected DataGridViewModelBase()
            : this(string.Empty)
        {
        }

        protected DataGridViewModelBase(string title)
            : base(title)
        {
            // Built before doInitDataGrid runs, so the override can add columns to it. Single
            // selection means getCurrentItem sees at most one row.
            MainGrid = new DataGrid()
            {
                AutoGenerateColumns = false,
                IsReadOnly = true,
                CanUserAddRows = false,
                SelectionMode = DataGridSelectionMode.Single
            };
            // A virtual call from the base constructor: the override runs before the derived
            // constructor's body, so it must not rely on fields that body sets.
            doInitDataGrid();
        }

        /// <summary>
        /// 主窗体由程序创建，不由视图模型创建
        /// </summary>
        internal override IWindow createWindow()
        {
            // DataGridWindowViewModelBase overrides this. A direct subclass of this class can only
            // back a window that is created elsewhere.
            throw new NotSupportedException("主窗体不由视图模型创建");
        }

        #region 表格

        /// <summary>
        /// 表格，列由 doInitDataGrid 添加
        /// </summary>
        public DataGrid MainGrid { get; private set; }

        /// <summary>
        /// 表格名称
        /// </summary>
        public virtual string DataGridTittle
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// 初始化表格列，构造时执行一次
        /// </summary>
        public virtual void doInitDataGrid()
        {
        }

        /// <summary>
        /// 重新填充 _dataList，在线程池线程上执行（可与控制器通讯）
        /// </summary>
        public abstract void doRefresh();

        /// <summary>
        /// 后台执行 doRefresh，完成后在UI线程上显示
        /// </summary>
        public void doStartRefresh()
        {
            // CanWait goes false before the work is queued and turns true only after the page is
            // shown, so the whole background refresh counts as busy.
            CanWait = false;
            // doRefresh runs off the UI thread, so it may fill _dataList but must not touch
            // MainGrid or other WPF objects.
            ThreadPool.QueueUserWorkItem(state =>
            {
                doRefresh();
                // The display step goes to the UI dispatcher because setting ItemsSource and
                // raising notifications belong to that thread.
                InvokeOnUIDispatcher(() =>
                {
                    doRefreshManually();
                    CanWait = true;
                });
            });
        }

        /// <summary>
        /// 重新显示 _dataList 的当前页（UI线程）
        /// </summary>
        public void doRefreshManually()
        {
            // A refresh can shrink the list. Say the grid is on page 5 at 10 rows a page and 23
            // rows remain: PageCount is then 3, so page 3 is shown. PageCount is at least 1, so
            // the page never drops to 0.
            if (_currentPage > PageCount)
            {
                _currentPage = PageCount;
            }
            IEnumerable<object> rows = _dataList;
            if (ItemsCountPerPage > 0)
            {
                // At 10 rows a page, page 3 skips 20 rows and takes rows 21 to 30, or fewer on the
                // last page.
                rows = _dataList.Skip((_currentPage - 1) * ItemsCountPerPage).Take(ItemsCountPerPage);
            }
            // The page is copied into a new list, so the grid holds fixed rows and not a lazy
            // query over _dataList, which the next doRefresh refills from another thread.
            MainGrid.ItemsSource = rows.ToList();
            // CurrentPage has no setter and PageCount is computed, so both are announced here
            // after any change of page or list.
            RaisePropertyChanged("CurrentPage");
            RaisePropertyChanged("PageCount");
        }

        /// <summary>
        /// 当前选中的行
        /// </summary>
        protected T getCurrentItem<T>() where T : class
        {
            // Returns null when nothing is selected or the selected row is not a T.
            return MainGrid.SelectedItem as T;
        }

        /// <summary>
        /// Returning true makes AddCommand start a refresh; the default, false, leaves the grid as
        /// it is. doSaveItem and doDeleteItem follow the same rule for EditCommand and
        /// DeleteCommand.
        /// </summary>
        public virtual bool doAddItem()
        {
            return false;
        }

        public virtual bool doSaveItem()
        {
            return false;
        }

        public virtual bool doDeleteItem()
        {
            return false;
        }

        /// <summary>
        /// 界面加载完成后执行一次（主窗体：登录）
        /// </summary>
        protected virtual void doLoading()
        {
        }

        #endregion

        #region 界面状态

        public bool AddButtonVisibility
        {
            get { return _addButtonVisibility; }
            set
            {
                _addButtonVisibility = value;
                RaisePropertyChanged("AddButtonVisibility");
            }
        }

        public bool EditButtonVisibility
        {
            get { return _editButtonVisibility; }
            set
            {
                _editButtonVisibility = value;
                RaisePropertyChanged("EditButtonVisibility");
            }
        }

        public bool DeleteButtonVisibility
        {
            get { return _deleteButtonVisibility; }
            set
            {
                _deleteButtonVisibility = value;
                RaisePropertyChanged("DeleteButtonVisibility");
            }
        }

        public bool PrintButtonVisibility
        {
            get { return _printButtonVisibility; }
            set
            {
                _printButtonVisibility = value;
                RaisePropertyChanged("PrintButtonVisibility");
            }
        }

        /// <summary>
        /// 空闲（不在刷新），可以刷新、导出、打印、查询
        /// </summary>
        public bool CanWait
        {
            get { return _canWait; }
            set
            {
                _canWait = value;
                RaisePropertyChanged("CanWait");
            }
        }

        /// <summary>
        /// 工具区（内容为本视图模型，模板为 CustomeDataTemplate）是否显示
        /// </summary>
        public bool CustomeUserControlVisibility
        {
            get { return _customeUserControlVisibility; }
            set
            {
                _customeUserControlVisibility = value;
                RaisePropertyChanged("CustomeUserControlVisibility");
            }
        }

        public DataTemplate CustomeDataTemplate
        {
            get { return _customeDataTemplate; }
            set
            {
                _customeDataTemplate = value;
                RaisePropertyChanged("CustomeDataTemplate");
            }
        }

        #endregion

        #region 分页

        /// <summary>
        /// 每页行数，0 或负数不分页
        /// </summary>
        public int ItemsCountPerPage
        {
            get { return _itemsCountPerPage; }
            set
            {
                _itemsCountPerPage = value;
                RaisePropertyChanged("ItemsCountPerPage");
            }
        }

        public int CurrentPage
        {
            get { return _currentPage; }
        }

        public int PageCount
        {
            get
            {
                // With paging off or no rows there is still one page, so CurrentPage stays at
                // least 1.
                if (ItemsCountPerPage <= 0 || _dataList.Count == 0)
                {
                    return 1;
                }
                // Ceiling division: 23 rows at 10 a page give (23 + 9) / 10 = 3 pages.
                return (_dataList.Count + ItemsCountPerPage - 1) / ItemsCountPerPage;
            }
        }

        public RelayCommand PreviousPageCommand
        {
            get
            {
                // Each command is created on first read and then reused, so every binding gets the
                // same instance.
                return _previousPageCommand ?? (_previousPageCommand = new RelayCommand(() =>
                {
                    if (_currentPage > 1)
                    {
                        // Only the page index changes: _dataList is shown again, not reloaded.
                        _currentPage--;
                        doRefreshManually();
                    }
                }));
            }
        }

        public RelayCommand NextPageCommand
        {
            get
            {
                return _nextPageCommand ?? (_nextPageCommand = new RelayCommand(() =>
                {
                    // The command stops at PageCount. With paging off, PageCount is 1, so the
                    // command does nothing.
                    if (_currentPage < PageCount)
                    {
                        _currentPage++;
                        doRefreshManually();
                    }
                }));
            }
        }

        #endregion

        #region 命令

        public RelayCommand AddCommand
        {
            get
            {
                return _addCommand ?? (_addCommand = new RelayCommand(() =>
                {
                    if (doAddItem())
                    {
                        doStartRefresh();
                    }
                }));
            }
        }

        public RelayCommand EditCommand
        {
            get
            {
                return _editCommand ?? (_editCommand = new RelayCommand(() =>
                {
                    if (doSaveItem())
                    {
                        doStartRefresh();
                    }
                }));
            }
        }

        public RelayCommand DeleteCommand
        {
            get
            {
                return _deleteCommand ?? (_deleteCommand = new RelayCommand(() =>
                {
                    if (doDeleteItem())
                    {
                        doStartRefresh();
                    }
                }));
            }
        }

        public RelayCommand RefreshCommand
        {
            get { return _refreshCommand ?? (_refreshCommand = new RelayCommand(doStartRefresh)); }
        }

        public RelayCommand ExportExcelCommand
        {
            get { return _exportExcelCommand ?? (_exportExcelCommand = new RelayCommand(doExportExcel)); }
        }

        public RelayCommand ExportPdfCommand
        {
            get { return _exportPdfCommand ?? (_exportPdfCommand = new RelayCommand(doExportPdf)); }
        }

        public RelayCommand PrintCommand
        {
            get { return _printCommand ?? (_printCommand = new RelayCommand(doPrint)); }
        }

        /// <summary>
        /// 界面加载完成（DataGridControl 的 Loaded 执行），只在第一次生效
        /// </summary>
        public RelayCommand LoadedCommand
        {
            get
            {
                return _loadedCommand ?? (_loadedCommand = new RelayCommand(() =>
                {
                    if (loaded)
                    {
                        return;
                    }
                    loaded = true;
                    doLoading();
                    // With autoStart false, the grid stays empty until something calls
                    // doStartRefresh or RefreshCommand.
                    if (autoStart)
                    {
                        doStartRefresh();
                    }
                }));
            }
        }

        #endregion

        #region 导出、打印

        /// <summary>
        /// 导出到 Excel（.xlsx）：显示的列的标题，和全部行的值
        /// </summary>
        protected virtual void doExportExcel()
        {
            string fileName = chooseFile("Excel 文件 (*.xlsx)|*.xlsx");
            // If the dialog is cancelled, nothing is exported and no message is shown.
            if (fileName == null)
            {
                return;
            }
            // The table is built from all of _dataList, not only the current page.
            List<string[]> table = generateTable();
            try
            {
                using (XLWorkbook book = new XLWorkbook())
                {
                    // An empty DataGridTittle falls back to Sheet1 as the sheet name.
                    IXLWorksheet sheet = book.Worksheets.Add(string.IsNullOrEmpty(DataGridTittle) ? "Sheet1" : DataGridTittle);
                    for (int row = 0; row < table.Count; row++)
                    {
                        for (int column = 0; column < table[row].Length; column++)
                        {
                            // Excel rows and columns start at 1, so table row 0, the header, lands
                            // in row 1.
                            sheet.Cell(row + 1, column + 1).Value = table[row][column];
                        }
                    }
                    book.SaveAs(fileName);
                }
                MessageBox.Show("导出成功", "系统信息");
            }
            catch (Exception e)
            {
                // Errors while building or saving the workbook are shown to the user instead of
                // being thrown.
                MessageBox.Show("导出失败：" + e.Message, "错误");
            }
        }

        /// <summary>
        /// 导出到 PDF：与 Excel 相同的表格，A4 横向，每页重复表头
        /// </summary>
        protected virtual void doExportPdf()
        {
            string fileName = chooseFile("PDF 文件 (*.pdf)|*.pdf");
            if (fileName == null)
            {
                return;
            }
            List<string[]> table = generateTable();
            // Both values are in points: a 30-point border around the page and 18-point rows.
            const double margin = 30;
            const double rowHeight = 18;
            try
            {
                // This must come before the XFont is made, since the font name is resolved through
                // the registered resolver.
                ChineseFontResolver.Register();
                XFont font = new XFont(ChineseFontResolver.FamilyName, 9);
                using (PdfDocument document = new PdfDocument())
                {
                    document.Info.Title = DataGridTittle;
                    // Counting starts after the header row, which is drawn again at the top of
                    // every page.
                    int row = 1;
                    // A do-while, so a table with only a header still produces one page.
                    do
                    {
                        PdfPage page = document.AddPage();
                        page.Size = PageSize.A4;
                        page.Orientation = PageOrientation.Landscape;
                        using (XGraphics graphics = XGraphics.FromPdfPage(page))
                        {
                            // All columns share the width inside the margins equally. Math.Max
                            // keeps the division defined when no column is visible.
                            double columnWidth = (page.Width.Point - 2 * margin) / Math.Max(1, table[0].Length);
                            double y = margin;
                            drawPdfRow(graphics, font, table[0], margin, y, columnWidth, rowHeight);
                            y += rowHeight;
                            // Rows are added while the next one still ends above the bottom
                            // margin. The outer loop then starts a new page for the rest.
                            while (row < table.Count && y + rowHeight <= page.Height.Point - margin)
                            {
                                drawPdfRow(graphics, font, table[row], margin, y, columnWidth, rowHeight);
                                y += rowHeight;
                                row++;
                            }
                        }
                    } while (row < table.Count);
                    document.Save(fileName);
                }
                MessageBox.Show("导出成功", "系统信息");
            }
            catch (Exception e)
            {
                MessageBox.Show("导出失败：" + e.Message, "错误");
            }
        }

        private static void drawPdfRow(XGraphics graphics, XFont font, string[] cells, double left, double y, double columnWidth, double rowHeight)
        {
            for (int column = 0; column < cells.Length; column++)
            {
                XRect cell = new XRect(left + column * columnWidth, y, columnWidth, rowHeight);
                // Every cell gets a black border, empty cells included.
                graphics.DrawRectangle(XPens.Black, cell);
                // 文字超出单元格的部分裁掉
                XGraphicsState state = graphics.Save();
                // Clipping to the cell keeps long text from spilling into the next column.
                graphics.IntersectClip(cell);
                // Text is inset 2 points on each side and centred vertically in the row.
                graphics.DrawString(cells[column], font, XBrushes.Black,
                    new XRect(cell.X + 2, cell.Y, cell.Width - 4, cell.Height), XStringFormats.CenterLeft);
                // Restoring drops this cell's clip. Without it, each later cell would be clipped
                // to its overlap with earlier cells and would draw nothing.
                graphics.Restore(state);
            }
        }

        /// <summary>
        /// 打印表格
        /// </summary>
        protected virtual void doPrint()
        {
            PrintDialog dialog = new PrintDialog();
            if (dialog.ShowDialog() == true)
            {
                // Prints the grid visual as it is rendered, so only the current page's rows
                // appear, unlike the exports.
                dialog.PrintVisual(MainGrid, DataGridTittle);
            }
        }

        /// <summary>
        /// 选择保存的文件，取消时返回 null。默认文件名为表格名称加日期，如 事件记录_2024_01_31
        /// </summary>
        private string chooseFile(string filter)
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.Filter = filter;
            // An empty DataGridTittle gives a file name that starts with an underscore.
            dialog.FileName = string.Format("{0}_{1}", DataGridTittle, DateTime.Now.ToString("yyyy_MM_dd"));
            if (dialog.ShowDialog() == true)
            {
                return dialog.FileName;
            }
            return null;
        }

        /// <summary>
        /// 第一行是显示的列的标题，其后每行是 _dataList 中一行按列的绑定（含 StringFormat）得到的文字
        /// </summary>
        private List<string[]> generateTable()
        {
            // Only visible columns are taken, in the order the user sees them after any
            // reordering.
            List<DataGridColumn> columns = MainGrid.Columns
                .Where(c => c.Visibility == Visibility.Visible)
                .OrderBy(c => c.DisplayIndex)
                .ToList();
            List<string[]> table = new List<string[]>();
            // Convert.ToString turns a null header into an empty string.
            table.Add(columns.Select(c => Convert.ToString(c.Header)).ToArray());
            // One TextBlock is reused for every cell. Binding its Text gives the same path,
            // StringFormat and converter result the grid shows.
            TextBlock evaluator = new TextBlock();
            foreach (object item in _dataList)
            {
                string[] cells = new string[columns.Count];
                for (int i = 0; i < columns.Count; i++)
                {
                    DataGridBoundColumn boundColumn = columns[i] as DataGridBoundColumn;
                    // Template columns, and bindings that are not a plain Binding, give empty
                    // cells.
                    Binding binding = boundColumn == null ? null : boundColumn.Binding as Binding;
                    if (binding == null)
                    {
                        cells[i] = string.Empty;
                        continue;
                    }
                    // The row becomes the explicit Source and the mode is OneTime, so the value is
                    // read once and not tracked afterwards.
                    evaluator.SetBinding(TextBlock.TextProperty, new Binding()
                    {
                        Path = binding.Path,
                        StringFormat = binding.StringFormat,
                        Converter = binding.Converter,
                        ConverterParameter = binding.ConverterParameter,
                        Mode = BindingMode.OneTime,
                        Source = item
                    });
                    // The text can be read right away, because a binding with an explicit Source
                    // has already transferred its value when SetBinding returns.
                    cells[i] = evaluator.Text;
                }
                table.Add(cells);
            }
            return table;
        }

        #endregion
    }
}
