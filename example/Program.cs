using System;
using System.Data;
using System.Data.SqlClient;

namespace ALBEZO.Common.Data.Example
{
	/// <summary>
	/// Prints the script SqlBuilder gives for one stored-procedure call.
	/// </summary>
	public static class Program
	{
		/// <summary>
		/// Builds a command with parameters of several directions and prints its script.
		/// </summary>
		public static void Main()
		{
			SqlCommand command = new SqlCommand("dbo.PlaceOrder");
			command.CommandType = CommandType.StoredProcedure;
			command.Parameters.Add("@RETURN_VALUE", SqlDbType.Int).Direction = ParameterDirection.ReturnValue;
			command.Parameters.Add("@Customer", SqlDbType.NVarChar, 50).Value = "O'Neil";
			command.Parameters.Add("@Quantity", SqlDbType.Int).Value = 3;
			command.Parameters.Add("@OrderId", SqlDbType.Int).Direction = ParameterDirection.Output;
			Console.WriteLine(SqlBuilder.BuildISQL(command));
		}
	}
}
