/*
 * Hook that is handed each ParsedException so it can update it.
 */
namespace Alsanor.Services.ErrorAnalytics {

	public interface IParsedExceptionUpdater {

		void UpdateParsedException(ParsedException parsedException);
	}
}
