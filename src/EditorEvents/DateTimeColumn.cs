/*
 * DateTime column that stores its value as a tick count in the row's binary data and uses
 * DateTimeCodec and DateTimeKey for indexing.
 */
using System;
using System.IO;
using Contracts;
using Hooks;
using ni.db;

namespace EditorEvents
{
	internal class DateTimeColumn : ColumnBase
	{
		private DateTime _value;

		internal DateTimeColumn(Table table, string name, int version) : base(table, name, version)
		{
		}

		public override void ReadValue(BinaryReader reader)
		{
			try
			{
				// A tick count outside DateTime's range makes the constructor throw
				// ArgumentOutOfRangeException, which is rethrown as a ResourceException.
				_value = new DateTime(reader.ReadInt64());
			}
			catch (ArgumentOutOfRangeException)
			{
				throw new Contracts.ResourceException("Invalid DateTime ticks value");
			}
		}

		public override object WriteValue(BinaryWriter writer)
		{
			writer.Write(_value.Ticks);
			return _value;
		}

		public override ColumnCodec CreateCodec()
		{
			return new DateTimeCodec();
		}

		public override IResourceProvider CreateDataValue()
		{
			return new CameraEffects.DateTimeKey();
		}

		public override object GetValue()
		{
			return _value;
		}

		public override void SetValue(object value)
		{
			// Null becomes DateTime.MinValue, so the column always holds a value; any other value
			// that is not a DateTime makes the cast throw.
			if (value == null)
			{
				value = DateTime.MinValue;
			}
			_value = (DateTime) value;
		}

		public override ColumnType GetColumnType()
		{
			return ColumnType.DateTime;
		}
	}
}
