/*
 * Finds the eigenvalues and eigenvectors of a symmetric 3x3 matrix by cyclic Jacobi rotations. Do
 * copies matrix into flat arrays and zeroes each upper off-diagonal entry in turn, for up to
 * maxSweeps sweeps. It accumulates the rotations, and Update then publishes the results.
 */
using UnityEngine;

public class Jacobi {
	public Matrix3x3 matrix = new Matrix3x3();
	public int maxSweeps = 5;
	public float tol = 0.0000000001f;
	
	public Vector3 eigenValues = new Vector3();
	/// <summary>
	/// This is also the starting value of the rotation accumulator, so it must hold identity before
	/// a plain decomposition.
	/// </summary>
	public Matrix3x3 eigenVectors = new Matrix3x3();
	
	private Matrix3x3 tmp = new Matrix3x3();
	
	public void Do() {
		float sm,c,s,t,h,g,p,z,theta,tau;
		int i,j,k,m;

		float[] _a = new float[9];
		float[] v = new float[9];
		float[] _d = new float[3];

		tmp = matrix.transpose;
		
		for( int _v = 0 ; _v < 9 ; _v++ )
			_a[_v] = tmp[_v];


		tmp = eigenVectors.transpose;
		
		for( int _v = 0 ; _v < 9 ; _v++ )
			v[_v] = tmp[_v];
		
		_d[0] = _a[0]; _d[1] = _a[4]; _d[2] = _a[8];
		
		for ( m = 1 ; m <= maxSweeps ; m++ ) {
			
			
			// t sums the diagonal magnitudes and sm the upper off-diagonal ones. An all-zero
			// matrix gives 0/0, which never passes the test, so all sweeps run.
			t = Mathf.Abs(_d[0])+Mathf.Abs(_d[1])+Mathf.Abs(_d[2]);
			sm = Mathf.Abs(_a[1])+Mathf.Abs(_a[2])+Mathf.Abs(_a[5]);

			if ( sm / t <= tol )
			{
				Update(_d,v);
				return;
			}
		
			for ( j = 1 ; j < (3) ; j++ ) {
				for ( i = 0 ; i <= j-1 ; i++ ) {
					h = _a[(3) * i + j];
					if ( Mathf.Abs(h) > 0.0 ) {
						g = _d[j] - _d[i];
						if ( Mathf.Abs(g) + Mathf.Abs(h) <= Mathf.Abs(g) )
							t = (h) / g;
						else {
							theta = 0.5f * g / h;
							// The smaller root keeps the rotation within 45 degrees: equal
							// diagonals give g = 0, theta = 0, t = 1 and c = s = 0.707.
							t = (1.0f) / (Mathf.Abs(theta) + Mathf.Sqrt(1.0f + theta * theta));
							if ( theta < 0 )
								t = -t;
						}
						c = (1.0f) / Mathf.Sqrt(t * t + 1.0f);
						s = t * c;
						_a[(3) * i + j] = 0.0f;
						// Only the upper triangle is kept, so these loops choose each pair's
						// stored index by where k lies relative to i and j.
						for ( k = 0 ; k <= i-1 ; k++ ) {
							tau = c * _a[(3) * k + i] - s * _a[(3) * k + j];
							_a[(3) * k + j] = s * _a[(3) * k + i] + c * _a[(3) * k + j];
							_a[(3) * k + i] = tau;
						}
						for ( k = i + 1 ; k <= j-1 ; k++ ) {
							tau = c * _a[(3) * i + k] - s * _a[(3) * k + j];
							_a[(3) * k + j] = s * _a[(3) * i + k] + c * _a[(3) * k + j];
							_a[(3) * i + k] = tau;
						}
						for ( k = j+1 ; k < (3) ; k++ ) {
							tau = c * _a[(3) * i + k] - s * _a[(3) * j + k];
							_a[(3) * j + k] = s * _a[(3) * i + k] + c * _a[(3) * j + k];
							_a[(3) * i + k] = tau;
						}
						for ( k = 0 ; k < (3) ; k++ ) {
							tau = c * v[(3) * k + i] - s * v[(3) * k + j];

							v[(3) * k + j] = s * v[(3) * k + i] + c * v[(3) * k + j];
							v[(3) * k + i] = tau;
						}
						z = c * c * _d[i] + s * s * _d[j] - 2.0f * c * s * h;
						_d[j] = s * s * _d[i] + c * c * _d[j] + 2.0f * c * s * h;
						_d[i] = z;
					}
				}
			}
		}
		// Reached when maxSweeps runs out, and the unconverged estimate is still published.
		Update(_d,v);
		
	}
	
	private void Update(float[] d, float[] v){
		eigenValues.x = d[0];
		eigenValues.y = d[1];
		eigenValues.z = d[2];
		tmp = new Matrix3x3();
		
		for( int i = 0 ; i < 9 ; i++ )
			tmp[i] = v[i];

		eigenVectors = tmp.transpose;
	}
	
}
