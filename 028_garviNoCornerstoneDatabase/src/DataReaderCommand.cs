namespace garviNo.Cornerstone.Database
{
    using System;
    using System.Data;
    using garviNo.Cornerstone.Configuration;

    /// <summary>
    /// Class that encapsulates the DbDataReader functionality 
    /// </summary>
    public class DataReaderCommand : SqlDataCommand, IDataReaderCommand
    {

        /// <summary>
        /// Initializes a new instance of the DataReaderCommand class.
        /// </summary>
        public DataReaderCommand()
            : base()
		{

		}

        /// <summary>
        /// Executes the command.
        /// </summary>
        public override void Execute()
        {
            // With CommandBehavior.Default the connection stays open after the reader closes. Pass
            // CommandBehavior.CloseConnection to the other overload so that closing the reader
            // also closes the connection.
            this.Execute(CommandBehavior.Default);
        }

        /// <summary>
        /// Executes the command according to the specified behavior.
        /// </summary>
		public void Execute(CommandBehavior commandBehavior)
		{
			// A null or empty CommandText throws before any connection is opened. A null Command
			// throws NullReferenceException here.
			if (!string.IsNullOrEmpty(this.Command.CommandText))
			{
				this.OpenConnection();

                // The connection stays open after this returns because the reader reads through
                // it.
                this.DataReader = this.Command.ExecuteReader(commandBehavior);
			}
			else
			{
				throw new Exception("CommandText not set in DbCommand of DataReaderCommand. Unable to Execute DataCommand");
			}
		}

        /// <summary>
        /// Executes the command (with the specified behavior) and returns
        /// a data reader.
        /// </summary>
        public IDataReader ExecuteReader(CommandBehavior commandBehavior)
        {
            this.Execute(commandBehavior);

            return this.DataReader;
        }

        /// <summary>
        /// Executes the command with the specified behavior and returns
        /// a nullable data reader.
        /// </summary>
        public INullableDataReader ExecuteNullableDataReader(CommandBehavior commandBehavior)
        {
            this.Execute(commandBehavior);

            INullableDataReader nullableDataReader = 
                ApplicationContainer.Instance.ResolveConcrete<INullableDataReader>();

            // The wrapper holds this same reader, so closing or disposing either one closes both.
            nullableDataReader.DataReader = this.DataReader;

            return nullableDataReader;
        }

        /// <summary>
        /// Gets the data reader.
        /// </summary>
        public IDataReader DataReader
        {
            get;
            private set;
        }
    }
}
