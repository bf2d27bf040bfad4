/*
 * Forwards recipe operations of ZentaDex.Libs.SVRecipe as POST endpoints under the SVRecipe route,
 * and each action reads only the SVRecipeModel fields its call needs. Save and Load return void,
 * so ASP.NET Core answers them with an empty 200 response. The AndWait variants return the
 * library's bool, and each Ex variant also passes Path. Tag, header and name queries return string
 * lists serialized as JSON arrays.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Mvc;
using WebAppServerApi.Models;
namespace WebAppServerApi.Controllers
{
    [Route("[controller]")]
    [ApiController]
    public class SVRecipeController : ControllerBase
    {
        /// <summary>
        /// The response body is empty whatever the library does, unless it throws.
        /// </summary>
        [HttpPost("Save")]
        public void Save([FromBody] SVRecipeModel model)
        {
            ZentaDex.Libs.SVRecipe.Save(model.RecipeFile);
        }

        [HttpPost("SaveEx")]
        public void SaveEx([FromBody] SVRecipeModel model)
        {
            ZentaDex.Libs.SVRecipe.Save(model.RecipeFile, model.Path);
        }

        [HttpPost("Load")]
        public void Load([FromBody] SVRecipeModel model)
        {
            ZentaDex.Libs.SVRecipe.Load(model.RecipeFile);
        }

        [HttpPost("LoadEx")]
        public void LoadEx([FromBody] SVRecipeModel model)
        {
            ZentaDex.Libs.SVRecipe.Load(model.RecipeFile, model.Path);
        }

        [HttpPost("SaveAndWait")]
        public bool SaveAndWait([FromBody] SVRecipeModel model)
        {
            return ZentaDex.Libs.SVRecipe.SaveAndWait(model.RecipeFile);
        }

        [HttpPost("SaveAndWaitEx")]
        public bool SaveAndWaitEx([FromBody] SVRecipeModel model)
        {
            return ZentaDex.Libs.SVRecipe.SaveAndWait(model.RecipeFile, model.Path);
        }

        [HttpPost("LoadAndWait")]
        public bool LoadAndWait([FromBody] SVRecipeModel model)
        {
            return ZentaDex.Libs.SVRecipe.LoadAndWait(model.RecipeFile);
        }

        [HttpPost("LoadAndWaitEx")]
        public bool LoadAndWaitEx([FromBody] SVRecipeModel model)
        {
            return ZentaDex.Libs.SVRecipe.LoadAndWait(model.RecipeFile, model.Path);
        }

        /// <summary>
        /// The only action that sends five fields: RecipeFile, Path, Tags, IsRelativePath and
        /// SaveMode are passed in that order.
        /// </summary>
        [HttpPost("CreateRecipe")]
        public bool CreateRecipe([FromBody] SVRecipeModel model)
        {
            return ZentaDex.Libs.SVRecipe.CreateRecipe(model.RecipeFile, model.Path, model.Tags, model.IsRelativePath, model.SaveMode);
        }

        [HttpPost("RemoveRecipe")]
        public bool RemoveRecipe([FromBody] SVRecipeModel model)
        {
            return ZentaDex.Libs.SVRecipe.RemoveRecipe(model.RecipeFile);
        }

        [HttpPost("GetRecipeTags")]
        public List<string> GetRecipeTags([FromBody] SVRecipeModel model)
        {
            return ZentaDex.Libs.SVRecipe.GetRecipeTags(model.RecipeFile);
        }

        /// <summary>
        /// Append, Remove and Replace all pass the same RecipeFile and Tags pair and differ only in
        /// the library call made.
        /// </summary>
        [HttpPost("AppendTagsToRecipe")]
        public void AppendTagsToRecipe([FromBody] SVRecipeModel model)
        {
            ZentaDex.Libs.SVRecipe.AppendTagsToRecipe(model.RecipeFile, model.Tags);
        }

        [HttpPost("RemoveTagsFromRecipe")]
        public void RemoveTagsFromRecipe([FromBody] SVRecipeModel model)
        {
            ZentaDex.Libs.SVRecipe.RemoveTagsFromRecipe(model.RecipeFile, model.Tags);
        }

        [HttpPost("ReplaceTagsFromRecipe")]
        public void ReplaceTagsFromRecipe([FromBody] SVRecipeModel model)
        {
            ZentaDex.Libs.SVRecipe.ReplaceTagsFromRecipe(model.RecipeFile, model.Tags);
        }

        /// <summary>
        /// Reads FolderName, not RecipeFile, so a body that sets only RecipeFile passes
        /// FolderName's default value to the library.
        /// </summary>
        [HttpPost("GetRecipeNames")]
        public List<string> GetRecipeNames([FromBody] SVRecipeModel model)
        {
            return ZentaDex.Libs.SVRecipe.GetRecipeNames(model.FolderName);
        }

        [HttpPost("GetRecipeHeader")]
        public List<string> GetRecipeHeader([FromBody] SVRecipeModel model)
        {
            return ZentaDex.Libs.SVRecipe.GetRecipeHeader(model.RecipeFile);
        }
    }
}
