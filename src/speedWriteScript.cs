/*
 * Sends the player's speed to a serial device as one byte per frame. Start reads the port name
 * from the first line of usb.txt in the data folder and disables the component if that read throws
 * an IOException. Update converts the root Rigidbody speed to km/h (×3.6), subtracts minSpeed and
 * scales it by angleMultiplier. It then maps angles 0..360 onto minWrite..maxWrite. Write opens
 * the 9600-baud port on first use.
 */
using System.IO;
using System.IO.Ports;
using UnityEngine;

public class speedWriteScript : MonoBehaviour
{
	public Rigidbody RB;

	public float angleMultiplier;

	public float minSpeed;

	public float minWrite;

	public float maxWrite;

	public float speed;

	public float angle;

	public byte[] write;

	private SerialPort port;

	private void Start()
	{
		write = new byte[1];
		string text = "COM5";
		try
		{
			text = new StreamReader(Application.dataPath + "/usb.txt").ReadLine();
		}
		catch (IOException ex)
		{
			Debug.Log("CLOG couldn't set usb port, " + text + " " + ex.Message);
			base.enabled = false;
		}
		if (base.enabled)
		{
			Debug.Log("CLOG usb port set to: " + text);
			port = new SerialPort(text, 9600);
		}
	}

	private void Update()
	{
		if (null != mainscript.M.player)
		{
			RB = mainscript.M.player.transform.root.GetComponent<Rigidbody>();
			if (null != RB)
			{
				speed = RB.velocity.magnitude * 3.6f;
				speed -= minSpeed;
				angle = speed * angleMultiplier;
				// E.g. 100 km/h with minSpeed 0 and angleMultiplier 1.8 gives angle 180, which
				// writes the midpoint of minWrite and maxWrite.
				Write(Mathf.Lerp(minWrite, maxWrite, Mathf.InverseLerp(0f, 360f, angle)));
			}
			else
			{
				Write(0f);
			}
		}
		else
		{
			Write(0f);
		}
	}

	public void Write(float s)
	{
		// The float is truncated to a byte.
		write[0] = (byte)s;
		if (!port.IsOpen)
		{
			Debug.Log("CLOG port closed, opening, " + port.PortName);
			try
			{
				port.Open();
			}
			catch
			{
				Debug.Log("CLOG port opening error");
				// A failed open disables the component, so Update stops writing.
				base.enabled = false;
				return;
			}
		}
		port.Write(write, 0, 1);
	}

	private void OnDestroy()
	{
		port?.Close();
	}
}
