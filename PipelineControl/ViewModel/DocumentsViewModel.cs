using Obratia.Soa.Application.Pipeline.Model;


namespace Obratia.Soa.Application.Pipeline.ViewModel
{
  /// <summary>
  /// This class contains properties that the main View can data bind to.
  /// </summary>
  class DocumentsViewModel : BaseViewModel
  {
    
    #region Constructor

    /// <summary>
    /// The MainModel is stored here but not read, and the class exposes no members of its own.
    /// </summary>
    public DocumentsViewModel(MainModel mainModel)
    {
      this.mainModel = mainModel;
    }

    #endregion

    #region Models And References
    private MainModel mainModel;

    #endregion
  }
}
