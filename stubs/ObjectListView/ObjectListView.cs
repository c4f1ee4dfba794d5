/*
 * Stand-in for the BrightIdeasSoftware ObjectListView library (not served by a package registry
 * here): a small replacement over the plain ListView with only the members, delegates, events and
 * event args the QuestEditor uses. Rows are built from model objects through the columns'
 * AspectGetter and ImageGetter; FormatRow styles each row; a column's Renderer colours its cells.
 * Cell tooltips, right-click on a cell and inline cell editing with a control the
 * CellEditStarting handler supplies are raised as events. VirtualMode and OwnerDraw are accepted
 * and ignored (the list is always a plain, fully built ListView). Sorting is not implemented; a
 * header click only raises BeforeSorting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace BrightIdeasSoftware
{
  public delegate object AspectGetterDelegate( object rowObject );
  public delegate object ImageGetterDelegate( object rowObject );
  public delegate void CellEditEventHandler( object sender, CellEditEventArgs e );

  /// <summary>
  /// Gives the cells of one column their look; the list calls Render for each cell it builds.
  /// </summary>
  public class BaseRenderer
  {
    public virtual void Render( ListViewItem.ListViewSubItem cell, object rowObject )
    {
    }
  }

  public class OLVColumn : ColumnHeader
  {
    public AspectGetterDelegate AspectGetter { get; set; }
    public ImageGetterDelegate ImageGetter { get; set; }
    public BaseRenderer Renderer { get; set; }

    public string GetText( object rowObject )
    {
      object aspect = ( AspectGetter != null ) ? AspectGetter( rowObject ) : rowObject;
      return ( aspect == null ) ? "" : aspect.ToString();
    }
  }

  public class OLVListItem : ListViewItem
  {
    public OLVListItem( object rowObject )
    {
      RowObject = rowObject;
    }

    public object RowObject { get; private set; }
  }

  public class ToolTipControl
  {
    public enum StandardIcons { None, Info, Warning, Error }
  }

  public class BeforeSortingEventArgs : EventArgs
  {
    public bool Canceled { get; set; }
  }

  public class CellRightClickEventArgs : EventArgs
  {
    public object Model { get; set; }
    public OLVColumn Column { get; set; }
  }

  public class FormatRowEventArgs : EventArgs
  {
    public object Model { get; set; }
    public OLVListItem Item { get; set; }
  }

  public class ToolTipShowingEventArgs : EventArgs
  {
    public OLVColumn Column { get; set; }
    public object Model { get; set; }
    public ToolTipControl.StandardIcons StandardIcon { get; set; }
    public string Title { get; set; }
    public string Text { get; set; }
  }

  public class CellEditEventArgs : EventArgs
  {
    public object RowObject { get; set; }
    public OLVColumn Column { get; set; }
    public Control Control { get; set; }
    public bool Cancel { get; set; }
    public Rectangle CellBounds { get; set; }
    public OLVListItem ListViewItem { get; set; }
  }

  public class ObjectListView : ListView, ISupportInitialize
  {
    public enum CellEditActivateMode { None, SingleClick, DoubleClick }

    public ObjectListView()
    {
      base.View = View.Details;
    }

    public Color AlternateRowBackColor { get; set; }
    public CellEditActivateMode CellEditActivation { get; set; }
    public bool IsSearchOnSortColumn { get; set; }
    public bool IsSimpleDragSource { get; set; }
    public bool IsSimpleDropSink { get; set; }
    public bool UseAlternatingBackColors { get; set; }
    public bool UseCellFormatEvents { get; set; }
    public bool UseTranslucentSelection { get; set; }

    /// <summary>
    /// Accepted and ignored: the rows are always real items.
    /// </summary>
    public new bool VirtualMode { get; set; }

    /// <summary>
    /// Accepted and ignored: the list draws itself as a plain ListView.
    /// </summary>
    public new bool OwnerDraw { get; set; }

    public event EventHandler<BeforeSortingEventArgs> BeforeSorting;
    public event CellEditEventHandler CellEditStarting;
    public event CellEditEventHandler CellEditFinishing;
    public event EventHandler<CellRightClickEventArgs> CellRightClick;
    public event EventHandler<ToolTipShowingEventArgs> CellToolTipShowing;
    public event EventHandler<FormatRowEventArgs> FormatRow;

    public void BeginInit()
    {
    }

    public void EndInit()
    {
    }

    public object SelectedObject
    {
      get
      {
        OLVListItem item = ( SelectedIndices.Count > 0 ) ? GetItem( SelectedIndices[0] ) : null;
        return ( item == null ) ? null : item.RowObject;
      }
      set
      {
        foreach ( OLVListItem item in Items )
          item.Selected = ( value != null && item.RowObject == value );
      }
    }

    public int SelectedIndex
    {
      get { return ( SelectedIndices.Count > 0 ) ? SelectedIndices[0] : -1; }
    }

    public OLVListItem GetItem( int index )
    {
      return ( index >= 0 && index < Items.Count ) ? (OLVListItem)Items[index] : null;
    }

    public OLVColumn GetColumn( int index )
    {
      return ( index >= 0 && index < Columns.Count ) ? Columns[index] as OLVColumn : null;
    }

    /// <summary>
    /// Builds the row of one model object: its cells' texts, image, colours and font.
    /// </summary>
    protected OLVListItem MakeItem( object model, int row, int indent )
    {
      OLVListItem item = new OLVListItem( model );
      item.UseItemStyleForSubItems = false;
      item.IndentCount = indent;

      for ( int i = 0; i < Columns.Count; ++i )
      {
        OLVColumn column = GetColumn( i );
        string text = ( column != null ) ? column.GetText( model ) : "";

        if ( i == 0 )
          item.Text = RowPrefix( model ) + text;
        else
          item.SubItems.Add( text );
      }

      OLVColumn first = GetColumn( 0 );
      if ( first != null && first.ImageGetter != null )
      {
        object image = first.ImageGetter( model );
        item.ImageIndex = ( image is int ) ? (int)image : -1;
      }

      if ( UseAlternatingBackColors && row % 2 == 1 )
        item.BackColor = AlternateRowBackColor;

      FormatRowEventArgs args = new FormatRowEventArgs { Model = model, Item = item };
      if ( FormatRow != null )
        FormatRow( this, args );

      for ( int i = 0; i < item.SubItems.Count; ++i )
      {
        item.SubItems[i].BackColor = item.BackColor;

        if ( i > 0 )
          item.SubItems[i].Font = item.Font;

        OLVColumn column = GetColumn( i );
        if ( column != null && column.Renderer != null )
          column.Renderer.Render( item.SubItems[i], model );
      }

      return item;
    }

    protected virtual string RowPrefix( object model )
    {
      return "";
    }

    /// <summary>
    /// Finds the row and column under a point of the client area.
    /// </summary>
    protected bool CellAt( Point point, out OLVListItem item, out int column )
    {
      ListViewHitTestInfo hit = HitTest( point );
      item = hit.Item as OLVListItem;
      column = -1;

      if ( item == null )
        return false;

      int x = item.GetBounds( ItemBoundsPortion.Entire ).Left;

      for ( int i = 0; i < Columns.Count; ++i )
      {
        if ( point.X >= x && point.X < x + Columns[i].Width )
          column = i;

        x += Columns[i].Width;
      }

      return ( column >= 0 );
    }

    protected Rectangle CellBounds( OLVListItem item, int column )
    {
      Rectangle row = item.GetBounds( ItemBoundsPortion.Entire );
      int x = row.Left;

      for ( int i = 0; i < column; ++i )
        x += Columns[i].Width;

      return new Rectangle( x, row.Top, Columns[column].Width, row.Height );
    }

    #region Cell editing

    /// <summary>
    /// Starts editing one cell. CellEditStarting must supply the editor control; with none, or
    /// when it cancels, nothing happens. The control is put over the cell and focused, and a
    /// combo box drops down its list. The edit ends on a committed choice, Enter or leaving the
    /// control (Escape cancels it); CellEditFinishing is raised in each case and the rows are
    /// built again.
    /// </summary>
    public void EditSubItem( OLVListItem item, int columnIndex )
    {
      if ( item == null || GetColumn( columnIndex ) == null || cellEdit != null )
        return;

      CellEditEventArgs args = new CellEditEventArgs { RowObject = item.RowObject, Column = GetColumn( columnIndex ), CellBounds = CellBounds( item, columnIndex ), ListViewItem = item };

      if ( CellEditStarting != null )
        CellEditStarting( this, args );

      if ( args.Cancel || args.Control == null )
        return;

      cellEdit = args;

      Control control = args.Control;
      control.Bounds = args.CellBounds;
      Controls.Add( control );
      control.Visible = true;
      control.Focus();

      control.Leave += delegate { FinishCellEdit( false ); };
      control.LostFocus += delegate { FinishCellEdit( false ); };
      control.KeyDown += delegate( object sender, KeyEventArgs e )
      {
        if ( e.KeyCode == Keys.Return )
          FinishCellEdit( false );
        else if ( e.KeyCode == Keys.Escape )
          FinishCellEdit( true );
      };

      ComboBox combo = control as ComboBox;
      if ( combo != null )
      {
        combo.SelectionChangeCommitted += delegate { FinishCellEdit( false ); };
        combo.DroppedDown = true;
      }
    }

    public void FinishCellEdit( bool cancel )
    {
      CellEditEventArgs args = cellEdit;

      if ( args == null )
        return;

      cellEdit = null;
      args.Cancel = cancel;

      if ( CellEditFinishing != null )
        CellEditFinishing( this, args );

      Controls.Remove( args.Control );
      BuildList();
      Focus();
    }

    public bool IsCellEditing
    {
      get { return ( cellEdit != null ); }
    }

    CellEditEventArgs cellEdit;

    #endregion

    public virtual void BuildList()
    {
    }

    protected override void OnColumnClick( ColumnClickEventArgs e )
    {
      BeforeSortingEventArgs args = new BeforeSortingEventArgs();

      if ( BeforeSorting != null )
        BeforeSorting( this, args );

      base.OnColumnClick( e );
    }

    protected override void OnMouseDown( MouseEventArgs e )
    {
      base.OnMouseDown( e );

      if ( tip != null )
        tip.Hide( this );

      OLVListItem item;
      int column;
      bool found = CellAt( e.Location, out item, out column );

      if ( e.Button == MouseButtons.Right )
      {
        if ( found )
          SelectedObject = item.RowObject;

        if ( CellRightClick != null )
          CellRightClick( this, new CellRightClickEventArgs { Model = found ? item.RowObject : null, Column = found ? GetColumn( column ) : null } );
      }
    }

    protected override void OnMouseClick( MouseEventArgs e )
    {
      base.OnMouseClick( e );

      OLVListItem item;
      int column;

      if ( e.Button == MouseButtons.Left && CellEditActivation == CellEditActivateMode.SingleClick && CellAt( e.Location, out item, out column ) && OnCellClick( item, column, e.Location ) == false )
        EditSubItem( item, column );
    }

    /// <summary>
    /// Lets a subclass take a left click on a cell for itself (true) before it starts an edit.
    /// </summary>
    protected virtual bool OnCellClick( OLVListItem item, int column, Point point )
    {
      return false;
    }

    protected override void OnMouseMove( MouseEventArgs e )
    {
      base.OnMouseMove( e );

      OLVListItem item;
      int column;

      if ( CellAt( e.Location, out item, out column ) == false )
      {
        tipCell = null;
        if ( tip != null )
          tip.Hide( this );
        return;
      }

      object cell = new KeyValuePair<object, int>( item.RowObject, column );
      if ( cell.Equals( tipCell ) )
        return;

      tipCell = cell;

      ToolTipShowingEventArgs args = new ToolTipShowingEventArgs { Column = GetColumn( column ), Model = item.RowObject };
      if ( CellToolTipShowing != null )
        CellToolTipShowing( this, args );

      if ( tip == null )
        tip = new ToolTip();

      tip.Hide( this );

      if ( string.IsNullOrEmpty( args.Text ) == false )
      {
        tip.ToolTipTitle = args.Title ?? "";
        tip.ToolTipIcon = ( args.StandardIcon == ToolTipControl.StandardIcons.Info ) ? ToolTipIcon.Info : ( args.StandardIcon == ToolTipControl.StandardIcons.Warning ) ? ToolTipIcon.Warning : ( args.StandardIcon == ToolTipControl.StandardIcons.Error ) ? ToolTipIcon.Error : ToolTipIcon.None;
        tip.Show( args.Text, this, e.X + 12, e.Y + 18, 5000 );
      }
    }

    ToolTip tip;
    object tipCell;
  }

  /// <summary>
  /// The tree form of the list: the model objects' children (ChildrenGetter) show as indented
  /// rows under their parent while it is expanded. A click on the +/- in front of a row, or the
  /// Right and Left keys, expand and collapse it. Expansion and selection are kept when the rows
  /// are built again.
  /// </summary>
  public class TreeListView : ObjectListView
  {
    public delegate bool CanExpandGetterDelegate( object model );
    public delegate IEnumerable ChildrenGetterDelegate( object model );

    public CanExpandGetterDelegate CanExpandGetter { get; set; }
    public ChildrenGetterDelegate ChildrenGetter { get; set; }

    public IEnumerable Objects
    {
      get { return roots; }
      set
      {
        roots = ( value == null ) ? new List<object>() : new List<object>( value.Cast() );
        expanded.Clear();
        BuildList();
      }
    }

    public void Expand( object model )
    {
      if ( model != null && expanded.Contains( model ) == false && CanExpand( model ) )
      {
        expanded.Add( model );
        BuildList();
      }
    }

    public void Collapse( object model )
    {
      if ( expanded.Remove( model ) )
        BuildList();
    }

    public void ExpandAll()
    {
      List<object> open = new List<object>( roots );

      for ( int i = 0; i < open.Count; ++i )
      {
        if ( CanExpand( open[i] ) )
        {
          if ( expanded.Contains( open[i] ) == false )
            expanded.Add( open[i] );

          open.AddRange( Children( open[i] ) );
        }
      }

      BuildList();
    }

    public bool IsExpanded( object model )
    {
      return expanded.Contains( model );
    }

    /// <summary>
    /// Reads the children and cell texts of the model (which may be null) and every other row
    /// again; the whole list is rebuilt, which is cheap at the sizes the list holds.
    /// </summary>
    public void RefreshObject( object model )
    {
      BuildList();
    }

    public override void BuildList()
    {
      object selected = SelectedObject;
      int top = ( TopItem != null ) ? TopItem.Index : 0;

      building = true;
      BeginUpdate();
      Items.Clear();

      List<KeyValuePair<object, int>> rows = new List<KeyValuePair<object, int>>();
      foreach ( object root in roots )
        AddRows( rows, root, 0 );

      List<ListViewItem> items = new List<ListViewItem>();
      for ( int i = 0; i < rows.Count; ++i )
        items.Add( MakeItem( rows[i].Key, i, rows[i].Value ) );

      Items.AddRange( items.ToArray() );

      foreach ( OLVListItem item in Items )
      {
        if ( selected != null && item.RowObject == selected )
        {
          item.Selected = true;
          item.Focused = true;
        }
      }

      if ( top > 0 && top < Items.Count )
        TopItem = Items[top];

      EndUpdate();
      building = false;

      if ( SelectedObject != selected )
        OnSelectedIndexChanged( EventArgs.Empty );
    }

    protected override void OnSelectedIndexChanged( EventArgs e )
    {
      if ( building == false )
        base.OnSelectedIndexChanged( e );
    }

    protected override string RowPrefix( object model )
    {
      if ( CanExpand( model ) == false )
        return "    ";

      return expanded.Contains( model ) ? "[-] " : "[+] ";
    }

    protected override bool OnCellClick( OLVListItem item, int column, Point point )
    {
      // the +/- sits at the start of the first cell, after the indent and the image
      if ( column != 0 || CanExpand( item.RowObject ) == false )
        return false;

      int glyph = CellBounds( item, 0 ).Left + ( item.IndentCount + 1 ) * ( SmallImageList != null ? SmallImageList.ImageSize.Width : 16 );

      if ( point.X > glyph + 24 )
        return false;

      Toggle( item.RowObject );
      return true;
    }

    protected override void OnKeyDown( KeyEventArgs e )
    {
      base.OnKeyDown( e );

      object model = SelectedObject;

      if ( e.Handled == false && model != null && ( e.KeyCode == Keys.Right || e.KeyCode == Keys.Left ) )
      {
        if ( e.KeyCode == Keys.Right )
          Expand( model );
        else
          Collapse( model );

        e.Handled = true;
      }
    }

    void Toggle( object model )
    {
      if ( expanded.Contains( model ) )
        Collapse( model );
      else
        Expand( model );
    }

    bool CanExpand( object model )
    {
      return ( CanExpandGetter != null ) ? CanExpandGetter( model ) : false;
    }

    List<object> Children( object model )
    {
      IEnumerable children = ( ChildrenGetter != null ) ? ChildrenGetter( model ) : null;
      return ( children == null ) ? new List<object>() : new List<object>( children.Cast() );
    }

    void AddRows( List<KeyValuePair<object, int>> rows, object model, int depth )
    {
      rows.Add( new KeyValuePair<object, int>( model, depth ) );

      if ( expanded.Contains( model ) && CanExpand( model ) )
      {
        foreach ( object child in Children( model ) )
          AddRows( rows, child, depth + 1 );
      }
    }

    List<object> roots = new List<object>();
    HashSet<object> expanded = new HashSet<object>();
    bool building = false;
  }

  static class EnumerableExtensions
  {
    public static IEnumerable<object> Cast( this IEnumerable source )
    {
      foreach ( object item in source )
        yield return item;
    }
  }
}
