using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Text;

namespace ALBEZO.Common.Data
{
	/// <summary>
	/// 用于构建通过SQL Server 查询分析器的(检查)脚本
	/// </summary>
	public sealed class SqlBuilder
	{
		/// <summary>
		/// Instances are not needed, because every member is static.
		/// </summary>
		private SqlBuilder(){}

		//--- BuildISQL Methods ---

		/// <summary>
		/// Builds the ISQL for a given command object.
		/// </summary>
		/// <param name="command">The command object that represents the command to execute.</param>
		/// <returns>A string, usable in the SQL Server Query Analyzer, that represents the command.</returns>
		public static string BuildISQL(SqlCommand command)
		{
			// Only CommandText and Parameters are used, so the script always takes the form of an
			// EXEC, whatever the CommandType.
			return BuildISQL(command.CommandText, command.Parameters);
		}

		/// <summary>
		/// Builds the ISQL for a stored procedure without parameters.
		/// </summary>
		/// <param name="procName">The name of the stored procedure to execute.</param>
        /// <returns>A string, usable in the SQL Server Query Analyzer, that represents the command.</returns>
		public static string BuildISQL(string procName)
		{
			return DoBuildISQL(procName, null);
		}

		/// <summary>
		/// Builds the ISQL for a stored procedure with parameters supplied by the parameters collection.
		/// </summary>
		/// <param name="procName">The name of the stored procedure to execute.</param>
		/// <param name="procParamsCol">The parameters collection supplied to the stored procedure.</param>
		/// <returns>A string, usable in the SQL Server Query Analyzer, that represents the command.</returns>
		public static string BuildISQL(string procName, SqlParameterCollection procParamsCol)
		{
			// A null or empty collection is treated the same as no parameters, so the script
			// becomes a bare EXEC.
			if( ( null == procParamsCol ) ||
				 ( 0 == procParamsCol.Count ) )
				return DoBuildISQL(procName, null);

			// convert the parameters into an array
			SqlParameter[] procParams = new SqlParameter[procParamsCol.Count];
			// copy
			int  count = 0;
			// The collection is copied in index order, and the argument lines follow that order.
			foreach (SqlParameter p in procParamsCol)
				procParams[count++] = p;
		
			// return the ISQL script
			return DoBuildISQL(procName, procParams);
		}

		/// <summary>
		/// Builds the ISQL for a stored procedure with the specified parameters passed as an array.
		/// </summary>
		/// <param name="procName">The name of the stored procedure to execute.</param>
		/// <param name="procParams">An array containing the parameters to pass to the stored procedure.</param>
		/// <returns>A string, usable in the SQL Server Query Analyzer, that represents the command.</returns>
		public static string BuildISQL(string procName, SqlParameter[] procParams)
		{
			return DoBuildISQL(procName, procParams);
		}
		
		/// <summary>
		/// Builds the ISQL for a stored procedure and an optional parameter set.
		/// </summary>
		/// <param name="procName">The name of the stored procedure to execute.</param>
		/// <param name="procParams">An array containing the parameters to pass to the stored procedure.</param>
		/// <returns>A string, usable in the SQL Server Query Analyzer, that represents the command.</returns>
		private static string DoBuildISQL(string procName, SqlParameter[] procParams)
		{
			try{
				StringBuilder   sb    = new StringBuilder();
				// This stays empty unless a ReturnValue parameter is present. If there are
				// several, the last one wins.
				String   returnPrefix = String.Empty;
            
				// start of script
				sb.Append( "\r\n--TSQL Start\r\n" );

				// iterate through the parameters and construct the SQL defaults
				if (procParams != null)
					foreach (SqlParameter p in procParams)
						// handle output parameters
						if( p.Direction == ParameterDirection.InputOutput ||
							p.Direction == ParameterDirection.Output )
							sb.Append( "DECLARE " + p.ParameterName + " " + p.SqlDbType.ToString() + "\r\n" );
                        // Return Value is assigned to this local rather than params
                        else if ( p.Direction == ParameterDirection.ReturnValue )
                        {
                            sb.Append( "DECLARE " + p.ParameterName + " " + p.SqlDbType.ToString() + "\r\n" );
                            // The return value cannot be passed as a named argument, so it is
                            // captured by assignment instead, e.g. "EXEC @RETURN_VALUE =
                            // procName".
                            returnPrefix = p.ParameterName + " = ";
                        }

				// build the stored procedure EXEC invocation
				sb.Append( "EXEC " + returnPrefix + procName + "\r\n" );

				// iterate through the parameters and construct the rest of the SQL script
				if (procParams != null)
				{
					foreach (SqlParameter p in procParams)
					{
						// handle output parameters
						if( p.Direction == ParameterDirection.InputOutput ||
							p.Direction == ParameterDirection.Output )
							sb.Append( "\t" + p.ParameterName + " = " + p.ParameterName + " Out,\r\n" );
                        // Return Value handled separately
                        else if ( p.Direction == ParameterDirection.ReturnValue ) continue;

                        // handle the rest of the parameters
                        else
						{
							// if param value is DBNull then add NULL and continue
							if( p.Value == DBNull.Value )
							{
								// DBNull is checked first, because otherwise
								// DBNull.Value.ToString() would produce an empty, quoted or
								// unquoted value instead of NULL.
								sb.Append( "\t" + p.ParameterName + " = NULL,\r\n" );
								continue;
							}

							// The value's text is taken in the invariant culture where it can be, so
							// numbers come out the same on every machine; dates take the ISO 8601
							// form, which SQL Server reads the same under every language.
							string format = p.Value is DateTime ? "yyyy-MM-ddTHH:mm:ss.fff" : p.Value is DateTimeOffset ? "yyyy-MM-ddTHH:mm:ss.fffzzz" : null;
							string value = p.Value is IFormattable formattable ? formattable.ToString(format, CultureInfo.InvariantCulture) : p.Value.ToString();

							// add proper formatting depending on data type
							switch( p.SqlDbType.ToString().ToLowerInvariant() )
							{
								case "nvarchar":
								case "varchar":
								case "char":
								case "datetime":
								case "smalldatetime":
								case "text":
								case "nchar":
								case "ntext":
								case "xml":
								case "uniqueidentifier":
								case "date":
								case "time":
								case "datetime2":
								case "datetimeoffset":
								case "bit":
									// Quotes are doubled so that a value such as O'Neil becomes
									// 'O''Neil' and stays a single literal.
									sb.Append( "\t" + p.ParameterName + " = '" + value.Replace("'", "''") + "',\r\n" );
									break;
								default:
									// Numbers and other types are written unquoted, as their
									// invariant text gives them.
									sb.Append( "\t" + p.ParameterName + " = " + value + ",\r\n" );
									break;
							}
						}
					}

					// remove trailing comma
					if (procParams.Length > 0 && sb.ToString().EndsWith(",\r\n"))
					{
						// Drops the trailing ",\r\n" (three characters) that the last argument
						// line always ends with, so the EXEC call does not end in a dangling
						// comma.
						sb.Remove(sb.Length - 3, 3);
						sb.Append("\r\n");
					}
				} //if

				// display any output parameter values
				if (procParams != null)
				{
					foreach (SqlParameter p in procParams)					
						// handle output value display
						if( ( p.Direction == ParameterDirection.InputOutput ) ||
							( p.Direction == ParameterDirection.Output ) ||
							p.Direction == ParameterDirection.ReturnValue )
						{
							// Each output, in/out or return value is printed after a label line
							// and followed by a blank line, in the same order as the parameters.
							sb.Append( "Print 'Output param " + p.ParameterName + ": ' \r\n");
							sb.Append( "Print " + p.ParameterName + "\r\n" );
							sb.Append( "Print ''\r\n");
						}
				} //if

				// finish up the script
				sb.Append( "--TSQL End\r\n" );
			
				return sb.ToString();
			}
			catch (Exception ex)
			{
				// Debug output must never break the caller, so any failure is returned as a T-SQL
				// comment instead of being thrown.
				return "-- Error producing ISQL debug script: " + ex.Message;
			}
		}
	} 
}
