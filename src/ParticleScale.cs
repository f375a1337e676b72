/*
 * Rescales a legacy particle emitter and animator to follow the scale of a transform, either
 * scaleCheckTarget or this object. Start records the original particle values, then doScaling
 * multiplies the enabled ones by a factor taken from the current scale. Update reruns doScaling
 * when the scale differs from the last one applied or, in active property mode, when any control
 * toggle has changed. Scalar values use the scale's length divided by the square root of three,
 * while vector values are multiplied component-wise by the scale itself.
 */
using System;
using UnityEngine;

[Serializable]
public class ParticleScale : MonoBehaviour
{
	public Transform scaleCheckTarget;

	/// <summary>
	/// When true, local scale is compared and applied; otherwise the world (lossy) scale is used.
	/// </summary>
	public bool isUseLocalScale;

	public bool isSizeControll;

	public float sizeAmp;

	public bool isEmissionControll;

	public float emissionAmp;

	public float minEmissionLimit;

	/// <summary>
	/// Caps the scaled emission rates when above zero; zero or less means no cap.
	/// </summary>
	public float maxEmissionLimit;

	public bool isWorldVelocityControll;

	public Vector3 worldVelocityAmp;

	public bool isLocalVelocityControll;

	public Vector3 localVelocityAmp;

	public bool isDampingControll;

	public float dampingAmp;

	public bool isSizeGrowControll;

	public float sizeGrowAmp;

	public bool isForceControll;

	public Vector3 forceAmp;

	public bool isRndForceControll;

	public Vector3 rndForceAmp;

	/// <summary>
	/// Enables restoring original values for controls switched off at run time, and tracking toggle
	/// changes.
	/// </summary>
	public bool isActivePropertyMode;

	/// <summary>
	/// Scale last applied by doScaling; Update compares the live scale against it.
	/// </summary>
	private Vector3 savedScale;

	/// <summary>
	/// Length of a unit scale (1,1,1), so a unit scale yields a factor of 1.
	/// </summary>
	private float ampBase;

	private float startMinSize;

	private float startMaxSize;

	private float startMinEmission;

	private float startMaxEmission;

	private Vector3 startWorldVelocity;

	private Vector3 startLocalVelocity;

	private ParticleAnimator particleAnimator;

	private float startDamping;

	private float startSizeGrow;

	private Vector3 startForce;

	private Vector3 startRndForce;

	/// <summary>
	/// Toggle states at the last doScaling, kept only in active property mode so changes can be
	/// detected.
	/// </summary>
	private bool isSizeControll_current;

	private bool isEmissionControll_current;

	private bool isWorldVelocityControll_current;

	private bool isLocalVelocityControll_current;

	private bool isDampingControll_current;

	private bool isSizeGrowControll_current;

	private bool isForceControll_current;

	private bool isRndForceControll_current;

	private Transform myTransform;

	public ParticleScale()
	{
		sizeAmp = 1f;
		emissionAmp = 1f;
		worldVelocityAmp = Vector3.one;
		localVelocityAmp = Vector3.one;
		dampingAmp = 1f;
		sizeGrowAmp = 1f;
		forceAmp = Vector3.one;
		rndForceAmp = Vector3.one;
	}

	public virtual void Awake()
	{
		// Set in Awake so it exists before Start's first doScaling divides by it.
		ampBase = Mathf.Sqrt(3f);
	}

	public virtual void Start()
	{
		// The target transform must be resolved before saveScale reads from it.
		this.getTargetTransform();
		this.saveScale();
		// Original values are captured before doScaling overwrites them; every later pass
		// multiplies these stored values, not the current ones, so repeated scaling does not
		// compound.
		startMinSize = particleEmitter.minSize;
		startMaxSize = particleEmitter.maxSize;
		startMinEmission = particleEmitter.minEmission;
		startMaxEmission = particleEmitter.maxEmission;
		startWorldVelocity = particleEmitter.worldVelocity;
		startLocalVelocity = particleEmitter.localVelocity;
        particleAnimator = (ParticleAnimator)GetComponent(typeof(ParticleAnimator));
		startDamping = particleAnimator.damping;
		startSizeGrow = particleAnimator.sizeGrow;
		startForce = particleAnimator.force;
		startRndForce = particleAnimator.rndForce;
		this.doScaling();
	}

	public virtual void Update()
	{
		if (this.checkScaleUpdate() || this.checkPropertyUpdate())
		{
			this.doScaling();
		}
	}

	private Transform getTargetTransform()
	{
		// Re-resolved on every check, so assigning scaleCheckTarget at run time takes effect on
		// the next Update.
		myTransform = (scaleCheckTarget != null) ? scaleCheckTarget : transform;
		return myTransform;
	}

	private void saveScale()
	{
		if (isUseLocalScale)
		{
			savedScale = myTransform.localScale;
		}
		else
		{
			savedScale = myTransform.lossyScale;
		}
	}

	private bool checkScaleUpdate()
	{
		this.getTargetTransform();
		// Unity's Vector3 inequality uses an approximate comparison, so tiny float drift does not
		// trigger rescaling.
		return (!isUseLocalScale) ? (myTransform.lossyScale != savedScale) : (myTransform.localScale != savedScale);
	}

	private bool checkPropertyUpdate()
	{
		// Without active property mode, toggles changed at run time are ignored until the scale
		// itself changes.
		return isActivePropertyMode && (isSizeControll != isSizeControll_current || isEmissionControll != isEmissionControll_current || isWorldVelocityControll != isWorldVelocityControll_current || isLocalVelocityControll != isLocalVelocityControll_current || isDampingControll != isDampingControll_current || isSizeGrowControll != isSizeGrowControll_current || isForceControll != isForceControll_current || isRndForceControll != isRndForceControll_current);
	}

	private float paramLimiter(float param, float limit)
	{
		// For example, param 150 with limit 100 gives 100; with limit 0 it returns 150 unchanged.
		return (limit > 0) ? Mathf.Min(param, limit) : param;
	}

	public virtual void doScaling()
	{
		// Refreshing savedScale here makes checkScaleUpdate false until the scale changes again.
		this.saveScale();
		// For example, scale (2,2,2) has length 2√3, giving num 2, which doubles sizes, emission,
		// damping and size growth.
		float num = savedScale.magnitude / ampBase;
		if (particleEmitter != null)
		{
			if (isSizeControll)
			{
				particleEmitter.minSize = num * startMinSize * sizeAmp;
				particleEmitter.maxSize = num * startMaxSize * sizeAmp;
			}
			if (isEmissionControll)
			{
				particleEmitter.minEmission = this.paramLimiter(num * startMinEmission * emissionAmp, maxEmissionLimit);
				particleEmitter.maxEmission = this.paramLimiter(num * startMaxEmission * emissionAmp, maxEmissionLimit);
			}
			if (isWorldVelocityControll)
			{
				// Component-wise: scale (1,2,1) with start velocity (0,3,0) and unit amp gives
				// (0,6,0).
				particleEmitter.worldVelocity = Vector3.Scale(Vector3.Scale(savedScale, startWorldVelocity), worldVelocityAmp);
			}
			if (isLocalVelocityControll)
			{
				particleEmitter.localVelocity = Vector3.Scale(Vector3.Scale(savedScale, startLocalVelocity), localVelocityAmp);
			}
			// Restores original values for controls that are turned off, undoing any scaling
			// applied while they were on.
			if (isActivePropertyMode)
			{
				if (!isSizeControll)
				{
					particleEmitter.minSize = startMinSize;
					particleEmitter.maxSize = startMaxSize;
				}
				if (!isEmissionControll)
				{
					particleEmitter.minEmission = startMinEmission;
					particleEmitter.maxEmission = startMaxEmission;
				}
				if (!isWorldVelocityControll)
				{
					particleEmitter.worldVelocity = startWorldVelocity;
				}
				if (!isLocalVelocityControll)
				{
					particleEmitter.localVelocity = startLocalVelocity;
				}
			}
		}
		if (particleAnimator != null)
		{
			if (isDampingControll)
			{
				particleAnimator.damping = num * startDamping * dampingAmp;
			}
			if (isSizeGrowControll)
			{
				particleAnimator.sizeGrow = num * startSizeGrow * sizeGrowAmp;
			}
			if (isForceControll)
			{
				particleAnimator.force = Vector3.Scale(Vector3.Scale(savedScale, startForce), forceAmp);
			}
			if (isRndForceControll)
			{
				particleAnimator.rndForce = Vector3.Scale(Vector3.Scale(savedScale, startRndForce), rndForceAmp);
			}
			if (isActivePropertyMode)
			{
				if (!isDampingControll)
				{
					particleAnimator.damping = startDamping;
				}
				if (!isSizeGrowControll)
				{
					particleAnimator.sizeGrow = startSizeGrow;
				}
				if (!isForceControll)
				{
					particleAnimator.force = startForce;
				}
				if (!isRndForceControll)
				{
					particleAnimator.rndForce = startRndForce;
				}
			}
		}
		// Recording the toggles after applying them makes checkPropertyUpdate fire only on the
		// next change.
		if (isActivePropertyMode)
		{
			isSizeControll_current = isSizeControll;
			isEmissionControll_current = isEmissionControll;
			isWorldVelocityControll_current = isWorldVelocityControll;
			isLocalVelocityControll_current = isLocalVelocityControll;
			isDampingControll_current = isDampingControll;
			isSizeGrowControll_current = isSizeGrowControll;
			isForceControll_current = isForceControll;
			isRndForceControll_current = isRndForceControll;
		}
	}
}
