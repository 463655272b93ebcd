/*
 * Simulates a rod as a chain of oriented particles with a position-based dynamics step: forces are
 * reset and gravity added, velocities integrated and damped toward the rod's rigid motion,
 * estimated positions computed, constraints projected repeatedly, and velocities and angular
 * velocities taken from how far the estimates moved. InitializeEditor gathers particles from child
 * objects, sorts them and builds one neighbourhood cluster per particle. Start then initializes
 * particles and clusters and links consecutive particles into segments with rest lengths. Each
 * projection pass edits the estimated positions xp and orientations qp in place, in a fixed order:
 * collision, cluster shape matching, torsion, distance and animation.
 */
using UnityEngine;
using System.Collections.Generic;

namespace ViewDependentRodSimulation {

/// <summary>
/// 棒を表わすクラス。
/// 子オブジェクトの粒子から棒を構成する。
/// </summary>
public class RodObject : BaseObject {
    /// <summary>
    /// 棒の内部に格納されている粒子の配列。
    /// プログラム上では重要なパラメータだが、エディタ上では特に間接的に画面に表示されているのみ。
    /// </summary>
    public List<OrientedParticle> particles;
    /// <summary>
    /// 棒の内部で、アニメーション対応をする粒子の配列。
    /// エディタ上で、AnimatedParticleコンポーネントが付加された粒子が配列する。
    /// </summary>
    public List<AnimatedParticle> animParticles;
    /// <summary>
    /// 棒の内部に格納されているクラスタの配列。クラスタとは粒子の近傍領域のことを指す。
    /// </summary>
    [SerializeField]
    protected List<Cluster> clusters;
    /// <summary>
    /// Built at runtime by MakeSegmentsArray from rest positions, so it is rebuilt on each
    /// Initialize rather than serialized.
    /// </summary>
    private List<Segment> segments;

    /// <summary>
    /// Half-width of each cluster in particle indices: with 1, particle 3's cluster holds particles
    /// 2, 3 and 4, while end particles get only two members.
    /// </summary>
    public int stiffnessW = 1; // 棒としての剛性。値が大きいほどたわみにくくなるが、その分、浸透が増加し、ねじれが不自然になる。
    /// <summary>
    /// Fraction of the way each particle moves toward its averaged cluster goal position on every
    /// projection pass.
    /// </summary>
    public float stiffnessA = 0.2f; // 剛構造に対する変換の影響度
    /// <summary>
    /// Scales the segment length correction; 1 would restore each segment's rest length exactly in
    /// a single pass.
    /// </summary>
    public float inextensibility = 0.99f; // 伸び耐性
    /// <summary>
    /// Slerp fraction by which the two rotations of a segment are pulled toward each other.
    /// </summary>
    public float torsionResistance = 0.1f; // 捻れ耐性
    /// <summary>
    /// Fraction by which each particle velocity is blended toward the rod's rigid-body velocity.
    /// </summary>
    public float damping = 0.05f;
    /// <summary>
    /// Each step multiplies every particle velocity by (1 - drag).
    /// </summary>
    public float drag = 0.005f;

    /// <summary>
    /// Order matters: the cluster list is built from particle indices, so the particle list must
    /// already be filled and sorted.
    /// </summary>
    public virtual void InitializeEditor() {
        MakeParticlesArrayEditor();
        MakeClustersArray();
        InitializeParticlesEditor();
    }

    /// <summary>
    /// 粒子群を初期化する(エディタのみ)
    /// </summary>
    protected void InitializeParticlesEditor() {
        foreach (var p in animParticles) {
            p.InitializeEditor();
        }
    }

    // Unity組み込み関数
    protected override void Start() {
        base.Start();
        Initialize();
    }

    /// <summary>
    /// 外力を計算する。重力のみを考慮。
    /// </summary>
    /// <param name="dt">ΔT, 単位 [s]</param>
    public override void CalculateForces(float dt) {
        // Forces are cleared first so they do not pile up across steps; gravity is then added as
        // engine.gravity times mass on the y axis.
        foreach (var p in particles) {
            p.f = Vector3.zero;
        }
        if (useGravity) {
            foreach (var p in particles) {
                p.f.y += engine.gravity * p.m;
            }
        }
    }

    /// <summary>
    /// 速度を計算する(外力あるものは考慮されている)
    /// </summary>
    /// <param name="dt"></param>
    public override void CalculateVelocities(float dt) {
        foreach (var p in particles) {
            p.CalculateVelocity(dt);
        }
    }


    /// <summary>
    /// Drag is applied first. The rest damps only motion that is not rigid: it finds the
    /// mass-weighted centre and mean velocity, the total angular momentum L and the inertia tensor
    /// T, solves w = T⁻¹L, and pulls each velocity toward mean_v + w × r by the damping fraction.
    /// </summary>
    public override void DampVelocities(float dt) {
        foreach (var p in particles) {
            p.v *= (1 - drag);
        }

        Vector3 mean_x = Vector3.zero;
        Vector3 mean_v = Vector3.zero;
        float sum_m = 0.0f;
        foreach (var p in particles) {
            mean_x += p.x * p.m;
            mean_v += p.v * p.m;
            sum_m += p.m;
        }
        mean_x *= (1 / sum_m);
        mean_v *= (1 / sum_m);

        Vector3 L = Vector3.zero;
        Matrix3x3 T = Matrix3x3.zero;
        foreach (var p in particles) {
            Vector3 r = p.x - mean_x;
            Vector3 L0 = Vector3.Cross(r, p.m * p.v);
            L += L0;
            // rr is the skew matrix of r, so rr·rrᵀ equals |r|²I − r rᵀ, which is one particle's
            // term of the inertia tensor.
            Matrix3x3 rr = Matrix3x3.zero;
            rr.m01 = -r.z;
            rr.m02 = r.y;
            rr.m10 = r.z;
            rr.m12 = -r.x;
            rr.m20 = -r.y;
            rr.m21 = r.x;

            Matrix3x3 T0 = rr * rr.transpose;
            T += p.m * T0;
        }

        Vector3 w = T.inverse * L;
        foreach (var p in particles) {
            Vector3 r = p.x - mean_x;
            Vector3 v_rigid = mean_v + Vector3.Cross(w, r);
            Vector3 momentum = v_rigid - p.v;
            p.v += damping * momentum;
        }


    }

    /// <summary>
    /// 仮定位置を計算する。衝突を考慮していない。
    /// </summary>
    /// <param name="dt"></param>
    public override void CalculateEstimatedPositions(float dt) {
        foreach (var p in particles) {
            p.CalculateEstimatedPosition(dt);
        }
    }

    /// <summary>
    /// 制約条件を解く。
    /// </summary>
    /// <param name="dt"></param>
    public override void ProjectConstraints(float dt, int stiffness) {
        // The stiffness argument is an iteration count, not a strength. Animation runs last in
        // each pass, so animated particles have the final say.
        for (int i = 0; i < stiffness; ++i) {
            ProjectCollisionConstraints(dt);
            ProjectElasticConstraints(dt);
            ProjectTorsionResistanceConstraints(dt);
            ProjectDistanceConstraints(dt);
            ProjectAnimationConstraints(dt);
        }
    }

    /// <summary>
    /// 仮定位置を、誤差の修正として、現自位置に適用する。
    /// </summary>
    /// <param name="dt"></param>
    public override void ApplyEstimatedPositions(float dt) {
        foreach (var p in particles) {
            // Velocity is taken from the displacement: a move of 0.02 over dt 0.01 gives 2.
            p.v = (p.xp - p.x) / dt;
            p.x = p.xp;

            QuaternionEx horm = p.qp;
            QuaternionEx hor = p.q.inverse;
            // q and −q describe the same rotation; flipping the sign when the dot product is
            // negative makes delH the short way round.
            float s = QuaternionEx.DotProduct(horm, p.q);
            if (s < 0) {
                horm = -1 * horm;
            }
            QuaternionEx delH = horm * hor;

            Vector3 axis = delH.axis;
            float angle = delH.angle;
            // Near-zero angles are treated as no rotation, because the axis of such a small
            // rotation is not well defined.
            if (angle < 0.0001f) {
                p.w = Vector3.zero;
            }
            else {
                angle /= dt;
                p.w = angle * axis;
            }

            // Normalizing keeps orientation drift from building up over many steps.
            p.q = p.qp.normalize;
        }
    }

    public override void CorrectVelocities(float dt) {
        foreach (var p in particles) {
            p.CorrectVelocity(dt);
        }
    }

    public override void FinalizeUpdate() {
        foreach (var p in particles) {
            p.FinalizeUpdate();
        }
    }

    protected void ProjectCollisionConstraints(float dt) {
        foreach (var p in particles) {
            p.ProjectCollisionConstraints(dt);
        }
    }

    /// <summary>
    /// dt : delta Time
    /// </summary>
    protected void ProjectElasticConstraints(float dt) {
        // Shape matching. Each particle's goal list is emptied and cluster centres are updated.
        // For each cluster, a rotation R is then taken from its moment matrix A. Every particle
        // gets one goal position per cluster it belongs to.
        foreach (var p in particles) {
            p.UpdateAe();
            p.UpdateMxx0t();
            p.xgs = new List<Vector3>(); // リセット
        }

        foreach (var c in clusters) {
            c.UpdateCurrentCenterPosition();
        }

        foreach (var c in clusters) {
            var A = c.GetMomentMatrix();
            var T = A.transpose * A;
            // The Jacobi solver starts from the cluster's stored eigenvectors, with AᵀA expressed
            // in that basis. The eigenvectors it returns are stored back in the cluster for the
            // next call.
            Matrix3x3 M0 = c.Eigen.transpose * T * c.Eigen;
            Vector3 eigenValue = new Vector3();
            Jacobi jacobi = new Jacobi();
            jacobi.eigenValues = eigenValue;
            jacobi.eigenVectors = c.Eigen;
            jacobi.matrix = M0;
            jacobi.Do();
            eigenValue = jacobi.eigenValues;
            c.Eigen = jacobi.eigenVectors;

            for (int i = 0; i < 3; ++i) {
                // Non-positive eigenvalues are clamped to 0.0001 so the square root and reciprocal
                // stay finite; each λ then becomes 1/√λ, so λ = 4 gives 0.5.
                if (eigenValue[i] <= 0) {
                    eigenValue[i] = 0.0001f;
                }
                eigenValue[i] = 1 / Mathf.Sqrt(eigenValue[i]);
            }
            Matrix3x3 T2 = Matrix3x3.identity;
            T2.m00 = eigenValue[0];
            T2.m11 = eigenValue[1];
            T2.m22 = eigenValue[2];
            // S = Eigen·diag(1/√λ)·Eigenᵀ, and R = A·S is the rotation part taken from A.
            Matrix3x3 S = c.Eigen * T2 * c.Eigen.transpose;
            Matrix3x3 R = A * S;
            // A negative determinant means a reflection; negating a 3×3 matrix flips the sign of
            // its determinant.
            if (R.determinant < 0) {
                R = -1 * R;
            }
            c.R = R;
        }

        foreach (var c in clusters) {
            foreach (var i_p in c.particleIndices) {
                var p = particles[i_p];
                // The goal is the particle's rest offset from the cluster's rest centre, rotated
                // by R and placed at the current centre.
                Vector3 cg = c.R * (p.x0 - c.c0) + c.c;
                p.xgs.Add(cg);
            }
        }

        foreach (var p in particles) {
            Vector3 sense = Vector3.zero;
            // Goals are averaged: with stiffnessW 1, an inner particle has three goals, each
            // weighted 1/3, and the averaged pull is then scaled by stiffnessA.
            float w = 1 / (float)p.xgs.Count;
            foreach (var cg in p.xgs) {
                sense += w * stiffnessA * (cg - p.xp);
            }
            p.xp += sense;

            // Orientation comes only from the particle's own cluster, whose rotation is applied to
            // the rest orientation q0.
            Matrix3x3 R = clusters[p.mainClusterIndex].R;
            QuaternionEx qR = QuaternionEx.QuaternionFromMatrix(R);
            p.qp = qR * p.q0;
        }
    }

    /// <summary>
    /// ねじれに対する剛性
    /// </summary>
    /// <param name="dt"></param>
    protected void ProjectTorsionResistanceConstraints(float dt) {
        float a = torsionResistance;
        // Segments are processed in order, so a particle shared by two segments is moved twice,
        // and the second segment sees the first result. With a = 0.5, both rotations meet at their
        // midpoint.
        foreach (var s in segments) {
            OrientedParticle p0 = particles[s.index0];
            OrientedParticle p1 = particles[s.index1];
            QuaternionEx dq0 = p0.qp * p0.q0.inverse;
            QuaternionEx dq1 = p1.qp * p1.q0.inverse;
            float d = QuaternionEx.DotProduct(dq0, dq1);
            if (d < 0) {
                dq1 = -1 * dq1;
            }
            QuaternionEx qbar0 = QuaternionEx.Slerp(dq0, dq1, a);
            QuaternionEx qbar1 = QuaternionEx.Slerp(dq1, dq0, a);
            p0.qp = (qbar0 * p0.q0).normalize;
            p1.qp = (qbar1 * p1.q0).normalize;
        }
    }

    /// <summary>
    /// 伸びに対する拘束
    /// </summary>
    /// <param name="dt"></param>
    protected void ProjectDistanceConstraints(float dt) {
        // The correction is split by inverse mass. With rest length 1, current length 1.2, alpha
        // 0.99 and equal masses, each end moves 0.5·0.2·0.99 = 0.099 toward the other.
        float alpha = inextensibility;
        foreach (var s in segments) {
            OrientedParticle p0 = particles[s.index0];
            OrientedParticle p1 = particles[s.index1];
            Vector3 d = p0.xp - p1.xp;
            float dm = d.magnitude;
            float s0 = 1 / p0.m;
            float s1 = 1 / p1.m;
            float s01 = s0 + s1;
            Vector3 ap0 = -(1 / (s01)) * (dm - s.distance) * (d / dm) * alpha;
            Vector3 ap1 = -ap0;
            p0.xp += ap0 * (s0);
            p1.xp += ap1 * (s1);
        }
    }

    // アニメーション制約
    protected void ProjectAnimationConstraints(float dt) {
        foreach (var p in animParticles) {
            var op = p.GetComponent<OrientedParticle>();
            if (op == null) {
                Debug.Log("Error!");
            }
            // effect 0 leaves the simulated position unchanged and 1 snaps it to the animation;
            // the orientation is sign-aligned first, then blended the same way.
            op.xp = op.xp * (1 - p.effect) + p.effect * p.GetAnimatedPosition();
            QuaternionEx q_ = p.GetAnimatedOrientation();
            if (QuaternionEx.DotProduct(op.qp, q_) < 0) {
                q_ = -1 * q_;
            }
            op.qp = QuaternionEx.Lerp(op.qp, q_, p.effect);
        }
    }

    /// <summary>
    /// Segments read rest positions x0, so they are built after the particles are initialized.
    /// </summary>
    protected virtual void Initialize() {
        InitializeParticles();
        InitializeClusters();
        MakeSegmentsArray();
    }

    /// <summary>
    /// Only direct children are scanned, and one child can land in both lists. Sorting uses
    /// OrientedParticle's own ordering, and that index order decides neighbours for clusters and
    /// segments.
    /// </summary>
    private void MakeParticlesArrayEditor() {
        particles = new List<OrientedParticle>();
        animParticles = new List<AnimatedParticle>();
        foreach (Transform child in transform) {
            var op = child.GetComponent<OrientedParticle>();
            if (op != null) {
                particles.Add(op);
            }
            var ap = child.GetComponent<AnimatedParticle>();
            if (ap != null) {
                animParticles.Add(ap);
            }
        }
        particles.Sort();
    }

    /// <summary>
    /// One cluster per particle, covering indices i−W through i+W clipped to the list: with 5
    /// particles and W 1, cluster 0 is {0,1} and cluster 4 is {3,4}.
    /// </summary>
    private void MakeClustersArray() {
        clusters = new List<Cluster>();
        int n = particles.Count;
        for (int i = 0; i < n; ++i) {
            var p = particles[i];
            p.mainClusterIndex = i; // 領域対象点のクラスターにする。
            var cluster = new Cluster(this);
            for (int k = i - stiffnessW; k <= i + stiffnessW; ++k) {
                if (k >= 0 && k <= n - 1) {
                    cluster.particleIndices.Add(k);
                }
            }
            clusters.Add(cluster);
        }
    }

    /// <summary>
    /// n particles give n−1 segments linking consecutive indices, each holding its rest length.
    /// Zero or one particle gives none.
    /// </summary>
    private void MakeSegmentsArray() {
        segments = new List<Segment>();
        int n = particles.Count;
        for (int i = 0; i < n - 1; ++i) {
            var p = particles[i];
            var p1 = particles[i + 1];
            var d = (p1.x0 - p.x0).magnitude;

            Segment s;
            s.index0 = i;
            s.index1 = i + 1;
            s.distance = d;
            segments.Add(s);
        }
    }

    private void InitializeParticles() {
        foreach (var p in particles) {
            p.Initialize();
        }
        foreach (var p in animParticles) {
            p.Initialize();
        }
    }

    private void InitializeClusters() {
        foreach (var c in clusters) {
            c.Initialize();
        }
    }

    // End Of Class
}

/// <summary>
/// Two particle indices and their rest distance, which the distance constraint restores.
/// </summary>
public struct Segment {
    public int index0;
    public int index1;
    public float distance; // eq
}


}
