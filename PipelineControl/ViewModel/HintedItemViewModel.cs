using System.Windows;

namespace Obratia.Soa.Application.Pipeline.ViewModel
{
  /// <summary>
  ///   View model to provide properties for a default selection/hint.
  /// </summary>
  /// <typeparam name="T"> Type of item understudy manages hinting about. </typeparam>
  public struct HintedItemViewModel<T>
  {
    /// <summary>
    ///   Gets or sets the item.
    /// </summary>
    public T Item
    {
      get { return item; }
      set
      {
        item = value;
      }
    }

    /// <summary>
    ///   Gets or sets the hint.
    /// </summary>
    public bool Hint
    {
      get { return hint; }
      set
      {
        hint = value;

      }
    }

    /// <summary>
    ///   Gets hint visibility.
    /// </summary>
    public Visibility HintVisibility
    {
      // Hidden rather than Collapsed, so the hint keeps its layout space and items stay aligned
      // whether or not hinted.
      get { return hint ? Visibility.Visible : Visibility.Hidden; }
    }

    /// <summary>
    /// Gets or sets units.
    /// </summary>
    public string Units
    {
      get { return units; }
      set
      {
        units = value;
      }
    }

    /// <summary>
    ///   The item to be wrapped in the view.
    /// </summary>
    private T item;

    /// <summary>
    ///   Enable/disable hinting. 
    /// </summary>
    private bool hint;

    /// <summary>
    /// Units representation on View.
    /// </summary>
    private string units;
  }
}
