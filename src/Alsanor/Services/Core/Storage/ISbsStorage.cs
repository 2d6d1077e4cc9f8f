/*
 * Named storage: save a string with a format version or a rich data object, then load, test for or
 * delete it by the same name.
 */
using Alsanor.Services.Core.Data;

namespace Alsanor.Services.Core.Storage {

	public interface ISbsStorage {

		SbsRichData Load(string name);

		void Save(string name, string contents, int format_version);

		void Save(string name, SbsRichData data);

		void Delete(string name);

		bool Exists(string name);
	}
}
