/*
 * Small scene MonoBehaviours for visual effects, each driving itself from its own Start, Awake or
 * Update without calling the others. They copy a camera matrix or light position into material
 * properties, wrap particles around a moving emitter, keep a halo offset toward the main camera,
 * pulse and wander a light, push terrain shader settings into materials, replay explosions on a
 * timer, toggle a global shader keyword around one camera's render, spin transforms, and refresh
 * particle mesh bounds.
 */
using UnityEngine;

public class T4MPartSC : MonoBehaviour
{
}
public class T4MPlantObjSC : MonoBehaviour
{
}




public enum AnimEventType
{
    Instantiate,
    FireMethod,
}

public class Camera2WorldMatrix : MonoBehaviour
{
    public Camera cameraToSetMatrixFrom;
    public string shaderMatrixName = "_Camera2WorldMatrix";

    // Update is called once per frame
    void Update()
    {
        if (cameraToSetMatrixFrom != null)
        {
            ParticleSystem ps = GetComponent<ParticleSystem>();
            Renderer renderer = ps.GetComponent<Renderer>();
            // Uses sharedMaterial, so every renderer sharing this material receives the same
            // matrix each frame.
            renderer.sharedMaterial.SetMatrix(shaderMatrixName, cameraToSetMatrixFrom.cameraToWorldMatrix);
        }
    }
}





public class CameraParticleSystem : MonoBehaviour
{
    private ParticleSystem _ps;
    private Vector3 _pos;
    private ParticleSystem.Particle[] _particles;
    private Quaternion _rot;

    private void Start()
    {
        _ps = GetComponent<ParticleSystem>();
        _pos = transform.position;
        _rot = transform.rotation;

        // Buffer sized once to the system's max particle count, so GetParticles can fill it
        // without allocating each frame.
        _particles = new ParticleSystem.Particle[_ps.maxParticles];
    }

    private void Update()
    {
        // Rotation is reset to its starting value each frame, so the emitter box stays axis-fixed
        // even if a parent rotates.
        transform.rotation = _rot;
        Vector3 dpos = transform.position - _pos;
        _pos = transform.position;

        int alive = _ps.GetParticles(_particles);

        for (int i = 0; i < alive; i++)
        {
            Vector3 l = (transform.position - _particles[i].position);
            l.y = 0;
            // Horizontal wrap: a particle farther than half the box width from the emitter is
            // moved one full box width toward it. With box x 10, a particle 6 units out ends up 4
            // units out on the opposite side.
            if (l.magnitude > _ps.shape.box.x / 2)
            {
                Vector3 u = l.normalized * _ps.shape.box.x;
                _particles[i].position += u;
            }
        }

        // Writes back only the alive count so dead slots in the buffer are ignored.
        _ps.SetParticles(_particles, alive);
    }
}





public class Halo : MonoBehaviour
{
    private void Awake()
    {
        _defaultPos = transform.position;
        mainCam = UnityEngine.Camera.main;
    }

    private void Update()
    {
        if (mainCam == null) { return; }
        // The halo sits at offset units from its spawn point along the line toward the camera;
        // Camera.main is looked up only once in Awake.
        Vector3 vec = Vector3.Normalize(mainCam.transform.position - _defaultPos);
        Vector3 pos = _defaultPos + vec * offset;
        transform.position = pos;
    }

    public float offset;
    Vector3 _defaultPos;
    private UnityEngine.Camera mainCam;
}





public class LightPulse : MonoBehaviour
{
    public float amount = 0.25f;
    public float speed = 1f;
    public float moveAmount = 1f;
    public float moveSpeed = 1f;

    private Light _light;
    private float _defaultIntensity = 0;
    private float _targetIntensity = 0;

    private float _randomAmount = 0.0f;

    private Vector3 _moveTo;
    private Vector3 _moveFrom;

    private Vector3 _homePos;

    private void Start()
    {
        _light = GetComponent<Light>();

        _defaultIntensity = _light.intensity;

        _homePos = transform.position;

        GenerateRandomMovement();
    }

    private void GenerateRandomMovement()
    {
        _moveTo = _homePos + UnityEngine.Random.insideUnitSphere * moveAmount;
        _moveFrom = transform.position;
    }

    // Update is called once per frame
    private void Update()
    {
        // A zero target means no target has been picked yet. Because the intensity is clamped onto
        // the target below, exact equality is reached and triggers a new pick.
        if (_light.intensity == _targetIntensity || _targetIntensity == 0)
        {
            _randomAmount = UnityEngine.Random.RandomRange(-amount, amount);

            // Target is the default scaled by a random fraction, for example default 2, amount
            // 0.25 and a draw of 0.1 give 2.2.
            _targetIntensity = _defaultIntensity + _defaultIntensity * _randomAmount;
        }
        else
        {
            // Direction follows the sign of the drawn fraction; the clamp that follows stops the
            // step from overshooting the target.
            if (_randomAmount > 0)
            {
                _light.intensity += Time.deltaTime * speed;
            }
            else
            {
                _light.intensity -= Time.deltaTime * speed;
            }

            if (_randomAmount > 0)
            {
                _light.intensity = Mathf.Min(_light.intensity, _targetIntensity);
            }
            else
            {
                _light.intensity = Mathf.Max(_light.intensity, _targetIntensity);
            }
        }

        Vector3 old = transform.position - _moveFrom;
        Vector3 current = _moveTo - _moveFrom;

        // Once the distance travelled from the leg's start reaches the leg's length, a new random
        // point within moveAmount of home is chosen.
        if (old.magnitude >= current.magnitude)
        {
            GenerateRandomMovement();
        }
        else
        {
            Vector3 newPos = (_moveTo - _moveFrom).normalized;
            transform.Translate(newPos * moveSpeed * Time.smoothDeltaTime, Space.World);
        }
    }
}






[ExecuteInEditMode()]
public class TerrainMaterialSetHelper : MonoBehaviour
{
    public Material[] materials;

    [HideInInspector]
    public Color SpecColor;
    [HideInInspector]
    public float Specular;
    [HideInInspector]
    public float Shininess;
    [HideInInspector]
    public float WaterShininess;
    [HideInInspector]
    public float WaterSpeed;
    [HideInInspector]
    public float WaterLevel;
    [HideInInspector]
    public float WaterEmission;
    [HideInInspector]
    public Color ReflectionColor;
    [HideInInspector]
    public float FresnelPower;
    [HideInInspector]
    public Color SolidColor;

    private void OnEnable()
    {
        // With ExecuteInEditMode, OnEnable and Update also run in the editor, so the values on
        // this component are pushed into every non-null material listed.
        UpdateMaterials();
    }

    private void GetValuesFromMaterials()
    {
        int matCount = 0;
        foreach (Material m in materials)
        {
            if (m != null)
            {
                SpecColor = m.GetColor("_SpecColor");
                ReflectionColor = m.GetColor("_ReflectionColor");
                Specular = m.GetFloat("_Specular");
                Shininess = m.GetFloat("_Shininess");
                WaterShininess = m.GetFloat("_WaterShininess");
                WaterSpeed = m.GetFloat("_WaterSpeed");
                WaterLevel = m.GetFloat("_WaterLevel");
                WaterEmission = m.GetFloat("_WaterEmission");
                FresnelPower = m.GetFloat("_Fresnel");
                SolidColor = m.GetColor("_SolidColor");

                ++matCount;
            }
        }

        float inv = 1f / matCount;
        SpecColor *= inv;
        Specular *= inv;
        Shininess *= inv;
        WaterShininess *= inv;
        WaterSpeed *= inv;
        WaterSpeed *= inv;
        WaterEmission *= inv;
        FresnelPower *= inv;
        SolidColor *= inv;
    }

    private void UpdateMaterials()
    {
        if (enabled)
        {
            // These are material assets, so the values persist on the materials themselves and
            // affect every renderer that uses them.
            foreach (Material m in materials)
            {
                if (m != null)
                {
                    m.SetColor("_SpecColor", SpecColor);
                    m.SetColor("_ReflectionColor", ReflectionColor);
                    m.SetFloat("_Specular", Specular);
                    m.SetFloat("_Shininess", Shininess);
                    m.SetFloat("_WaterShininess", WaterShininess);
                    m.SetFloat("_WaterSpeed", WaterSpeed);
                    m.SetFloat("_WaterLevel", WaterLevel);
                    m.SetFloat("_WaterEmission", WaterEmission);
                    m.SetFloat("_Fresnel", FresnelPower);
                    m.SetColor("_SolidColor", SolidColor);
                }
            }
        }
    }

    private void Update()
    {
        UpdateMaterials();
    }
}





public class LightSmoke : MonoBehaviour
{
    public UnityEngine.Light light;
    private Renderer _renderer;
    private ParticleSystem _ps;

    private void Update()
    {
        // Components are looked up lazily each frame until found, so adding them later still
        // works.
        if (_renderer == null)
        {
            _renderer = GetComponent<Renderer>();
        }

        if (_ps == null)
        {
            _ps = GetComponent<ParticleSystem>();
        }

        if (_renderer != null && _ps != null && light != null)
        {
            // Accessing .material gives this renderer its own material instance, so other objects
            // using the same material are not changed.
            _renderer.material.SetVector("_LightPos", light.transform.position);

            // Only sphere and cone-volume shapes update _Range; any other shape leaves the
            // previous value in place.
            switch (_ps.shape.shapeType)
            {
                case ParticleSystemShapeType.Sphere:
                    _renderer.material.SetFloat("_Range", _ps.shape.radius);
                    break;
                case ParticleSystemShapeType.ConeVolume:
                    _renderer.material.SetFloat("_Range", _ps.shape.length);
                    break;
            }
        }
    }
}






[ExecuteInEditMode]
public class ModeDependedObject : MonoBehaviour
{
    public bool activeInEditor = true;
    public bool activeInPlaymode = true;

    private void Awake()
    {

    }

    private void Update()
    {

    }
}




public class LoopedExplosion : MonoBehaviour
{
    public ParticleSystem ps;
    public UnityEngine.Animation anim;
    public float playTime;

    private float _time = 0;

    private void Start()
    {
        _time = 0;
    }

    void Update()
    {
        if (_time == 0)
        {
            _time = playTime;

            if (ps != null)
            {
                ps.Play();
            }

            if (anim != null)
            {
                anim.Play();
            }
        }
        else
        {
            // Clamping at zero makes the exact zero check above reachable, so with playTime 2 the
            // effects replay after about two seconds.
            _time = Mathf.Max(0, _time - Time.deltaTime);
        }
    }
}




public class VolumetricCamera : MonoBehaviour
{
    public Camera mainCamera;

    public Shader _blackUnlitShader = null;
    private Camera _camera = null;

    private void Start()
    {
        _camera = GetComponent<Camera>();
        // Aspect is copied only once, so later changes to the main camera's aspect are not
        // followed.
        _camera.aspect = mainCamera.aspect;

        if (_blackUnlitShader == null)
        {
            Debug.LogError("BlackUnlit shader for VolumetricCamera is not set");
            return;
        }
    }

    void OnPreRender()
    {
        // The keyword is global, so it is switched on just before this camera renders and off
        // right after, limiting the BLACK_UNLIT_ON shader variant to this camera's pass.
        Shader.EnableKeyword("BLACK_UNLIT_ON");
    }

    void OnPostRender()
    {
        Shader.DisableKeyword("BLACK_UNLIT_ON");
    }
}



public class PermanentRotation : MonoBehaviour
{
    public bool x = true;
    public bool y = true;
    public bool z = true;
    public float speed = 1;

    void Update()
    {
        Vector3 r = transform.localEulerAngles;

        // Each enabled local axis gains speed degrees per second.
        if(x) r.x += Time.deltaTime * speed;
        if(y) r.y += Time.deltaTime * speed;
        if(z) r.z += Time.deltaTime * speed;

        transform.localEulerAngles = r;
    }
}




public class RecalculateBounds : MonoBehaviour
{
    private ParticleSystemRenderer _renderer;

    public int recalculateInFrames = 1;
    private int _frame = 0;

	// Use this for initialization
	void Start ()
    {
        _renderer = GetComponent<ParticleSystemRenderer>();
	}
	
	// Update is called once per frame
	void Update ()
    {
        ++_frame;
        // Bounds are refreshed every recalculateInFrames frames; a value of 1 or less refreshes
        // every frame.
        if (_frame >= recalculateInFrames)
        {
            if(_renderer.mesh != null)
            {
                _renderer.mesh.RecalculateBounds();
            }

            _frame = 0;
        }
	}
}
