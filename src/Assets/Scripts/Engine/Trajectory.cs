using UnityEngine;

namespace alrato
{
	/// <summary>
	/// Ballistic helpers with no drag. They assume Physics.gravity points straight down, because
	/// the time and speed formulas use its magnitude while the path uses gravity.y.
	/// </summary>
	public static class Trajectory
	{
	    // Returns numOfPoints positions sampled evenly in time along the arc from sourcePos to destPos
	    // for an object launched at the specified angle, taking into account Physics.gravity,
	    // or null if no valid trajectory exists
	    public static Vector3[] GetTrajectory(Vector3 dir, Vector3 sourcePos, Vector3 destPos, int numOfPoints, float angle)
	    {
	        // Find the angle by which the starting direction is offset by from the forward direction
	        dir = Quaternion.Euler(-angle, -Tools.AngleAroundAxis(dir, Vector3.forward, Vector3.up), 0) * Vector3.forward;
	
	        // Calculate the initial velocity required (direction dependent, magnitude is deduced here)
	        Vector3 initialVelocity = GetVelocity(dir, sourcePos, destPos, angle);
	
	        // Check for there being no valid trajectory with that initial velocity, and therefore no solution
	        if (float.IsNaN(initialVelocity.magnitude) || initialVelocity == Vector3.zero)
	            return null;
	
	        // Get the time to reach the destination
	        float timeToDestination = TimeToReachTarget(initialVelocity, angle, sourcePos.y, destPos.y);
	
	        // A zero count returns an empty array. A negative count makes the array allocation
	        // throw.
	        Vector3[] points = new Vector3[numOfPoints];
	
	        // Calculate the trajectory in increments of time
	        for (int i = 0; i < numOfPoints; i++)
	        {
	            // Dividing by n-1 puts the first sample at t=0 and the last exactly at
	            // timeToDestination. Max(...,1) keeps one point from dividing by zero. Example:
	            // n=5, T=2 gives t = 0, 0.5, 1, 1.5, 2.
	            float time = timeToDestination * (i / (float)Mathf.Max(numOfPoints - 1, 1));
	
	            // Calculate the x, y and z values of the vector based on the kinematic equations
	            float x = initialVelocity.x * time;
				float y = initialVelocity.y * time + 0.5f * Physics.gravity.y * (time * time);
	            float z = initialVelocity.z * time;
			
	            points[i] = sourcePos + new Vector3(x, y, z);
	        }
	
	        return points;
	    }
	
	    /// <summary>
	    /// Solves startY + vy*t - g*t^2/2 = targetY and returns the larger root, which is the
	    /// descending crossing of the target height.
	    /// </summary>
	    public static float TimeToReachTarget(Vector3 initialVelocity, float launchAngle, float startingYHeight, 
	                                          float targetYHeight)
	    {
	        // Minus target y height, since we're using the static value of Physics.gravity, which is
	        // a gravitational constant, and not the actual gravity acceleration, ie. will not allow the
	        // change in acceleration occured due to change in y height, if any
			float y = startingYHeight - targetYHeight;
	
	        float launchAngleInRad = Mathf.Sin(launchAngle * Mathf.Deg2Rad);
	        // Vertical launch speed, |v0| * sin(angle).
	        float initial_velocity_B = initialVelocity.magnitude * launchAngleInRad;
	
	        // Solving and finding the value of time using quadratic formula (inverse sign)
	        float squaredTerm = initial_velocity_B * initial_velocity_B;   // B^2
	        float linearTerm = 2 * Physics.gravity.magnitude * y;          // 2 * A * y
	        
	        // A negative sum means the target is above the apex. Sqrt then yields NaN, and so does
	        // the returned time.
	        float addedTerm = squaredTerm + linearTerm;
	        float root = Mathf.Sqrt(addedTerm);
	
	        // Equals (vy + root) / g. Example: vy=10, g=9.81, equal heights gives root=10 and t ≈
	        // 2.04 s.
	        return (-root - initial_velocity_B) / -Physics.gravity.magnitude;
	    }
	
	    // Returns the initial velocity that the object has to be projected
	    // with to reach destinationPos for an object projected at the angle parameter specified.
	    public static Vector3 GetVelocity(Vector3 dir, Vector3 sourcePos, Vector3 destinationPos, float angle)
	    {
	        // Radian conversion
	        float launchAngle = angle * Mathf.Deg2Rad;
	
	        // Taking direction to have height coordinates as zero
	        Vector3 dirWithHeightZero = destinationPos - sourcePos;
	        // Only the horizontal distance enters the formula. Height is handled separately
	        // through Δh.
	        dirWithHeightZero.y = 0f;
	
	        float dirWithHeightZeroMag = dirWithHeightZero.magnitude;
	
	        // TRAJECTORY EQUATION (initial velocity equation)
			
	        // v0^2 = (1/2) g x^2 ( tan^2(theta) + 1 ) / (x * tan(theta) - Δh)
			
	        // SEGMENTED AND EXPLAINED
			
	        // Segment One: (1/2) g x^2
	        float segmentOneNumerator = 0.5f * Physics.gravity.magnitude * (dirWithHeightZeroMag * dirWithHeightZeroMag);
	
	        // Segment Two: tan of the launch angle will be required hereon in
	        float tanInverseOfLaunchAngle = Mathf.Tan(launchAngle);
	
	        // Segment Three: (tan^2(theta) + 1)
	        float segmentThreeNumerator = 
	            (tanInverseOfLaunchAngle * tanInverseOfLaunchAngle) + 1f;
	        
	        float totalNumerator = segmentOneNumerator * segmentThreeNumerator;
	
	        // Segment Four: Δh = ytarg - ystart  (target y height - starting y height)
	        float yHeightOfTarget = destinationPos.y - sourcePos.y;
	
	        // Segment Five: (x * tan(theta) - Δh), the denominator right sided part
	        float totalDenominatorRightPart =
	            (dirWithHeightZeroMag * tanInverseOfLaunchAngle) - yHeightOfTarget;
	
	        // A negative denominator (angle too shallow for the target) gives a negative term, so
	        // Sqrt returns NaN. Source and target at the same x/z give a zero or NaN result.
	        // GetTrajectory rejects both.
	        float totalTerm = totalNumerator / totalDenominatorRightPart;
	        // This is |v0| itself. dir must be unit length for the returned vector to have that
	        // speed. Example: 45°, x=10, Δh=0, g=9.81 gives 981/10 = 98.1 and |v0| ≈ 9.9.
	        float vZeroMagSquared = Mathf.Sqrt(totalTerm);
	
	        // Find the velocity vector value by multiplying the direction vector with vZero
			
	        return vZeroMagSquared * dir;
	    }
	}
}
