using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using Xunit;

namespace ALBEZO.Common.Data.Tests
{
	/// <summary>
	/// Tests of the BuildISQL overloads, each comparing the script returned.
	/// </summary>
	public class SqlBuilderTests
	{
		// Joins script lines the way DoBuildISQL writes them.
		private static string Script(params string[] lines)
		{
			return "\r\n" + string.Join("\r\n", lines) + "\r\n";
		}

		private static SqlParameter Param(string name, SqlDbType type, object value, ParameterDirection direction = ParameterDirection.Input)
		{
			return new SqlParameter(name, type) { Value = value, Direction = direction };
		}

		/// <summary>
		/// A command with a return value, an output and an in/out parameter and a quoted string.
		/// </summary>
		[Fact]
		public void CommandGivesDeclaresExecAndPrints()
		{
			SqlCommand command = new SqlCommand("dbo.SaveOrder");
			command.Parameters.Add(Param("@RETURN_VALUE", SqlDbType.Int, null, ParameterDirection.ReturnValue));
			command.Parameters.Add(Param("@Total", SqlDbType.Money, null, ParameterDirection.Output));
			command.Parameters.Add(Param("@Count", SqlDbType.Int, 1, ParameterDirection.InputOutput));
			command.Parameters.Add(Param("@Name", SqlDbType.NVarChar, "O'Neil"));
			Assert.Equal(Script(
				"--TSQL Start",
				"DECLARE @RETURN_VALUE Int",
				"DECLARE @Total Money",
				"DECLARE @Count Int",
				"EXEC @RETURN_VALUE = dbo.SaveOrder",
				"\t@Total = @Total Out,",
				"\t@Count = @Count Out,",
				"\t@Name = 'O''Neil'",
				"Print 'Output param @RETURN_VALUE: ' ",
				"Print @RETURN_VALUE",
				"Print ''",
				"Print 'Output param @Total: ' ",
				"Print @Total",
				"Print ''",
				"Print 'Output param @Count: ' ",
				"Print @Count",
				"Print ''",
				"--TSQL End"), SqlBuilder.BuildISQL(command));
		}

		/// <summary>
		/// A procedure name alone gives a bare EXEC.
		/// </summary>
		[Fact]
		public void ProcNameGivesBareExec()
		{
			Assert.Equal(Script("--TSQL Start", "EXEC dbo.Ping", "--TSQL End"), SqlBuilder.BuildISQL("dbo.Ping"));
		}

		/// <summary>
		/// A null or empty collection gives the same bare EXEC.
		/// </summary>
		[Fact]
		public void NullOrEmptyCollectionGivesBareExec()
		{
			string bare = Script("--TSQL Start", "EXEC dbo.Ping", "--TSQL End");
			Assert.Equal(bare, SqlBuilder.BuildISQL("dbo.Ping", (SqlParameterCollection)null));
			Assert.Equal(bare, SqlBuilder.BuildISQL("dbo.Ping", new SqlCommand().Parameters));
		}

		/// <summary>
		/// An array: numbers unquoted, DBNull as NULL, text, GUID, date and bit values quoted.
		/// </summary>
		[Fact]
		public void ArrayQuotesByTypeAndWritesDBNullAsNull()
		{
			SqlParameter[] procParams =
			{
				Param("@Id", SqlDbType.Int, 42),
				Param("@Note", SqlDbType.VarChar, DBNull.Value),
				Param("@City", SqlDbType.NChar, "New York"),
				Param("@Region", SqlDbType.UniqueIdentifier, new Guid("6f9619ff-8b86-d011-b42d-00c04fc964ff")),
				Param("@Day", SqlDbType.Date, new DateTime(2026, 12, 13)),
				Param("@Active", SqlDbType.Bit, true)
			};
			Assert.Equal(Script(
				"--TSQL Start",
				"EXEC dbo.GetOrder",
				"\t@Id = 42,",
				"\t@Note = NULL,",
				"\t@City = 'New York',",
				"\t@Region = '6f9619ff-8b86-d011-b42d-00c04fc964ff',",
				"\t@Day = '2026-12-13T00:00:00.000',",
				"\t@Active = 'True'",
				"--TSQL End"), SqlBuilder.BuildISQL("dbo.GetOrder", procParams));
		}

		/// <summary>
		/// Under tr-TR a decimal comes out in the invariant culture, dates in ISO 8601 and a GUID quoted.
		/// </summary>
		[Fact]
		public void ScriptDoesNotDependOnCulture()
		{
			SqlParameter[] procParams =
			{
				Param("@Price", SqlDbType.Decimal, 19.99m),
				Param("@At", SqlDbType.DateTime, new DateTime(2026, 12, 1, 8, 30, 0)),
				Param("@Sent", SqlDbType.DateTimeOffset, new DateTimeOffset(2026, 12, 1, 8, 30, 0, TimeSpan.FromHours(1))),
				Param("@Id", SqlDbType.UniqueIdentifier, new Guid("6f9619ff-8b86-d011-b42d-00c04fc964ff"))
			};
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("tr-TR");
			try
			{
				Assert.Equal(Script(
					"--TSQL Start",
					"EXEC dbo.SetPrice",
					"\t@Price = 19.99,",
					"\t@At = '2026-12-01T08:30:00.000',",
					"\t@Sent = '2026-12-01T08:30:00.000+01:00',",
					"\t@Id = '6f9619ff-8b86-d011-b42d-00c04fc964ff'",
					"--TSQL End"), SqlBuilder.BuildISQL("dbo.SetPrice", procParams));
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		/// <summary>
		/// A parameter whose Value is null gives the error comment instead of a throw.
		/// </summary>
		[Fact]
		public void NullValueGivesErrorComment()
		{
			SqlParameter[] procParams = { Param("@Id", SqlDbType.Int, null) };
			Assert.StartsWith("-- Error producing ISQL debug script:", SqlBuilder.BuildISQL("dbo.GetOrder", procParams));
		}
	}
}
