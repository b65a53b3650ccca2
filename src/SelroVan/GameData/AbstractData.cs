/*
 * The base for table rows: an integer id plus map loading and binary save and load, all handed to
 * Serializer.
 */
using System.IO;
using SelroVan.Utils;


namespace SelroVan.GameData {
	public abstract class AbstractData {

		[Data(code = 0, name = "id")]
		public int id;

		protected AbstractData() {
		}

		public void SetData(ValuesMap map) {
			Serializer.SetData(this, map);
		}

		public void Save(BinaryWriter writer) {
			Serializer.Save(this, writer);
		}

		public void Load(BinaryReader reader) {
			Serializer.Load(this, reader);
		}
	}
}
