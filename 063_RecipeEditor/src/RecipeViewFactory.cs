/*
 * Builds a recipe editing view by wrapping a RecipeView around the document inside a RecipeDock,
 * which is returned as the view.
 */
using System;
using System.Windows;


using Editors;
using RecipeEditor.DockableWindows;

namespace RecipeEditor
{
  public class RecipeViewFactory : IViewFactory
  {
    public IView Create(ref IDocument doc)
    {
      var dock = new RecipeDock();    
      // The "as" cast passes null on to RecipeView when the document is not a RecipeDocument.
      var recipterface = new RecipeView( doc as RecipeDocument );  // This sets the interface for recipe editing     

      dock.SetContent( recipterface );

      return dock;
    }

    public Type ViewType
    {
      get { return typeof( RecipeDocument ); }
    }
  }
}
