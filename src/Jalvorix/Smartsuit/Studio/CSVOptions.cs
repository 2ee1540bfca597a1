namespace Jalvorix.Smartsuit.Studio
{
	/// <summary>
	/// Flags choosing which per-bone quantities are written as CSV columns; the default has all of
	/// them off.
	/// </summary>
	public struct CSVOptions
	{
		public bool usePosition;

		public bool useVelocity;

		public bool useAngularVelocity;

		public bool useAcceleration;

		public bool useAngularAcceleration;

		/// <summary>
		/// Constructs CSVOptions.
		/// </summary>
		/// <param name="position">Use position in CSV.</param>
		/// <param name="velocity">Use velocity in CSV.</param>
		/// <param name="angularVelocity">Use angular velocity in CSV.</param>
		/// <param name="acceleration">Use acceleration in CSV.</param>
		/// <param name="angularAcceleration">Use angularAcceleration in CSV.</param>
		public CSVOptions(bool position, bool velocity, bool angularVelocity, bool acceleration, bool angularAcceleration)
		{
			this.usePosition = position;
			this.useVelocity = velocity;
			this.useAngularVelocity = angularVelocity;
			this.useAcceleration = acceleration;
			this.useAngularAcceleration = angularAcceleration;
		}
	}
}
