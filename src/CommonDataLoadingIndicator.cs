/*
 * Adds nothing to the page activity indicator it derives from.
 */
namespace SolmeTix
{
	public class CommonDataLoadingIndicator : CommonPageActivityIndicator
	{
	}
}
