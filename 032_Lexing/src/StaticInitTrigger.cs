/// <summary>
/// Its static constructor calls the module initializer, so the first use of this type triggers that
/// setup.
/// </summary>
internal sealed class StaticInitTrigger
{
	static StaticInitTrigger()
	{
		Bootstrap2.ModuleInitializer.Initialize();
	}
}
