/*
 * Exposes math and geometry routines of ZentaDex.Libs.SVMath as POST endpoints under the SVMath
 * route, with one action per routine. Each action binds its JSON body to a small model
 * (SVMathDoubleModel, SVMathIntModel, RoundModel, DivRemModel or GeometricModel). It passes chosen
 * fields to the library in a fixed order and returns the result as a string made by
 * Converters.ToString. The controller keeps no state, so requests are independent. Only DivRem
 * checks its input, and it can answer with the text null instead of a number.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.AspNetCore.Mvc;
using WebAppServerApi.Helpers;
using WebAppServerApi.Models;

namespace WebAppServerApi.Controllers
{
    /// <summary>
    /// The [controller] token puts every action at SVMath/&lt;name&gt;. ApiController makes ASP.NET
    /// Core reject a body that fails model binding with a 400 response before any action runs.
    /// </summary>
    [Route("[controller]")]
    [ApiController]
    public class SVMathController : ControllerBase
    {
        [HttpPost("Abs")]
        public string Abs([FromBody] SVMathDoubleModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.Abs(model.Value));
        }

        [HttpPost("Acos")]
        public string Acos([FromBody] SVMathDoubleModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.Acos(model.Value));
        }

        [HttpPost("Asin")]
        public string Asin([FromBody] SVMathDoubleModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.Asin(model.Value));
        }

        [HttpPost("Atan")]
        public string Atan([FromBody] SVMathDoubleModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.Atan(model.Value));
        }

        /// <summary>
        /// Value2 is passed as the first library argument and Value as the second, so a body with
        /// Value 3 and Value2 4 calls Atan2(4, 3); swapping the fields in the body swaps the
        /// arguments.
        /// </summary>
        [HttpPost("Atan2")]
        public string Atan2([FromBody] SVMathDoubleModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.Atan2(model.Value2, model.Value));
        }

        /// <summary>
        /// Binds SVMathIntModel rather than the double model, and passes Value then Value2.
        /// </summary>
        [HttpPost("BigMul")]
        public string BigMul([FromBody] SVMathIntModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.BigMul(model.Value, model.Value2));
        }

        [HttpPost("Ceiling")]
        public string Ceiling([FromBody] SVMathDoubleModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.Ceiling(model.Value));
        }

        [HttpPost("Cos")]
        public string Cos([FromBody] SVMathDoubleModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.Cos(model.Value));
        }

        [HttpPost("Cosh")]
        public string Cosh([FromBody] SVMathDoubleModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.Cosh(model.Value));
        }

        [HttpPost("DivRem")]
        public string DivRem([FromBody] DivRemModel model)
        {
            // remainder takes the body's Result only to fix its type; the out argument below
            // overwrites it whenever the library is called.
            var remainder = model.Result;
            // A zero divisor never reaches the library; the request is logged as a warning and
            // answered with the four-character string null, not an error status.
            if (model.B != 0)
            {
                var divRemResult = new DivRemResult();
                // The library's return value becomes Value as a string, and the out remainder is
                // stored unchanged in Result, so both fields come from this single call.
                divRemResult.Value = Converters.ToString(ZentaDex.Libs.SVMath.DivRem(model.A, model.B, out remainder));
                divRemResult.Result = remainder;
                // Only this endpoint returns a serialized object, which JsonHelper turns into JSON
                // text carried by the string return.
                return JsonHelper.ConvertToJsonString(divRemResult);
            }
            else Kernel.Helpers.RuntimeLogger.Log(ConfigSuite.ProjectSettings.LogLevel.MessageSeverity.Warning, Kernel.Messages.RuntimeSource.PHIScript, ConfigSuite.Internationalization.StringTable.DivRem_InvalidValues);
            return "null";
        }

        [HttpPost("Exp")]
        public string Exp([FromBody] SVMathDoubleModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.Exp(model.Value));
        }

        [HttpPost("Floor")]
        public string Floor([FromBody] SVMathDoubleModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.Floor(model.Value));
        }

        [HttpPost("IEEERemainder")]
        public string IEEERemainder([FromBody] SVMathDoubleModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.IEEERemainder(model.Value, model.Value2));
        }

        /// <summary>
        /// Two-argument form that passes Value and Value2 together, whereas Log1 below sends only
        /// Value and ignores Value2.
        /// </summary>
        [HttpPost("Log")]
        public string Log([FromBody] SVMathDoubleModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.Log(model.Value, model.Value2));
        }

        [HttpPost("Log1")]
        public string Log1([FromBody] SVMathDoubleModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.Log(model.Value));
        }

        [HttpPost("Log10")]
        public string Log10([FromBody] SVMathDoubleModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.Log10(model.Value));
        }

        [HttpPost("Max")]
        public string Max([FromBody] SVMathDoubleModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.Max(model.Value, model.Value2));
        }

        [HttpPost("Min")]
        public string Min([FromBody] SVMathDoubleModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.Min(model.Value, model.Value2));
        }

        [HttpPost("Pow")]
        public string Pow([FromBody] SVMathDoubleModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.Pow(model.Value, model.Value2));
        }

        /// <summary>
        /// Digits and Mode come from the body unchecked; Param is not read here.
        /// </summary>
        [HttpPost("Round")]
        public string Round([FromBody] RoundModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.Round(model.Value, model.Digits, model.Mode));
        }

        [HttpPost("Round1")]
        public string Round1([FromBody] RoundModel model)
        {
            // Param chooses the overload. An integer string such as "2" rounds to 2 digits, a
            // boolean string such as "true" selects the isEven overload, and a null or unparsable
            // Param such as "abc" falls through to the one-argument Round.
            if (model.Param != null)
            {
                if (int.TryParse(model.Param, out var digits))
                    return Converters.ToString(ZentaDex.Libs.SVMath.Round(model.Value, digits));
                // Because the integer test runs first, "1" or "0" is always read as digits, never
                // as a boolean; bool.TryParse accepts only true or false, ignoring case.
                if (bool.TryParse(model.Param, out var isEven))
                    return Converters.ToString(ZentaDex.Libs.SVMath.Round(model.Value, isEven));
            }
            return Converters.ToString(ZentaDex.Libs.SVMath.Round(model.Value));
        }

        /// <summary>
        /// Routed as Round2 though the method is Round3; it binds a RoundModel but reads only
        /// Value, so Digits, Mode and Param are ignored.
        /// </summary>
        [HttpPost("Round2")]
        public string Round3([FromBody] RoundModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.Round(model.Value));
        }

        [HttpPost("Sign")]
        public string Sign([FromBody] SVMathDoubleModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.Sign(model.Value));
        }

        [HttpPost("Sin")]
        public string Sin([FromBody] SVMathDoubleModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.Sin(model.Value));
        }

        [HttpPost("Sinh")]
        public string Sinh([FromBody] SVMathDoubleModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.Sinh(model.Value));
        }

        [HttpPost("Sqrt")]
        public string Sqrt([FromBody] SVMathDoubleModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.Sqrt(model.Value));
        }

        [HttpPost("Tan")]
        public string Tan([FromBody] SVMathDoubleModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.Tan(model.Value));
        }

        [HttpPost("Tanh")]
        public string Tanh([FromBody] SVMathDoubleModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.Tanh(model.Value));
        }

        [HttpPost("Truncate")]
        public string Truncate([FromBody] SVMathDoubleModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.Truncate(model.Value));
        }

        /// <summary>
        /// Takes no body; this action and GetE only return the library constant as a string.
        /// </summary>
        [HttpPost("GetPI")]
        public string GetPI()
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.GetPI());
        }

        [HttpPost("GetE")]
        public string GetE()
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.GetE());
        }

        /// <summary>
        /// The geometry actions all bind GeometricModel and read only the fields each formula
        /// needs, so unread fields may be left out of the body. Argument order differs between
        /// actions: TriangleArea sends Height then BaseValue, while RectangleArea sends BaseValue
        /// then Height.
        /// </summary>
        [HttpPost("SquareArea")]
        public string SquareArea([FromBody] GeometricModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.SquareArea(model.Side));
        }

        [HttpPost("SquareAreaDiagonal")]
        public string SquareAreaDiagonal([FromBody] GeometricModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.SquareAreaDiagonal(model.Diagonal));
        }

        [HttpPost("TriangleArea")]
        public string TriangleArea([FromBody] GeometricModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.TriangleArea(model.Height, model.BaseValue));
        }

        [HttpPost("RectangleArea")]
        public string RectangleArea([FromBody] GeometricModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.RectangleArea(model.BaseValue, model.Height));
        }

        [HttpPost("CircleArea")]
        public string CircleArea([FromBody] GeometricModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.CircleArea(model.Radius));
        }

        [HttpPost("TrapezoidArea")]
        public string TrapezoidArea([FromBody] GeometricModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.TrapezoidArea(model.Height, model.Base1, model.Base2));
        }

        /// <summary>
        /// InnerRadius is passed first and OuterRadius second.
        /// </summary>
        [HttpPost("CircleSectorArea")]
        public string CircleSectorArea([FromBody] GeometricModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.CircleSectorArea(model.InnerRadius, model.OuterRadius));
        }

        [HttpPost("CylinderVolume")]
        public string CylinderVolume([FromBody] GeometricModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.CylinderVolume(model.Height, model.Radius));
        }

        /// <summary>
        /// Order here is Height, OuterRadius, InnerRadius, which reverses CircleSectorArea's radius
        /// order.
        /// </summary>
        [HttpPost("TubeCylinderVolume")]
        public string TubeCylinderVolume([FromBody] GeometricModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.TubeCylinderVolume(model.Height, model.OuterRadius, model.InnerRadius));
        }

        [HttpPost("SphereVolume")]
        public string SphereVolume([FromBody] GeometricModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.SphereVolume(model.Radius));
        }

        [HttpPost("SphereArea")]
        public string SphereArea([FromBody] GeometricModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.SphereArea(model.Radius));
        }

        [HttpPost("PyramidVolume")]
        public string PyramidVolume([FromBody] GeometricModel model)
        {
            return Converters.ToString(ZentaDex.Libs.SVMath.PyramidVolume(model.Height, model.BaseArea));
        }
    }
}
