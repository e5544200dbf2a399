/// <summary>
/// One shared instance holds a profile whose flag marks infinite play.
/// </summary>
public class MApplication
{
	public class Profile
	{
		public bool IsInfinite;
	}

	public static MApplication instance = new MApplication();

	public Profile profile = new Profile();
}
